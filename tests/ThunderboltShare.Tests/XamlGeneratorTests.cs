/*
 * Runs XamlGenerator through Roslyn's generator driver on a small page: a C# partial class plus a
 * XAML file passed in as an AdditionalText. The compilation references the runtime's trusted
 * platform assemblies and the WinUI, WinRT and Windows SDK DLLs in the test output folder. The
 * test requires no generator diagnostics and no compile errors, and requires that only the page's
 * own x:Name becomes a member.
 */
using System.Collections.Immutable;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Text;
using ThunderboltShare.Build;

namespace ThunderboltShare.Tests;

// The build off Windows: the XAML generator turns a page's XAML into the partial class that its code joins
public class XamlGeneratorTests
{
    /// <summary>
    /// Supplies fixed text under a given path, building a new SourceText on each GetText call.
    /// </summary>
    private sealed class XamlText : AdditionalText
    {
        private readonly string m_Text;

        public XamlText(string path, string text)
        {
            Path = path;
            m_Text = text;
        }

        public override string Path { get; }

        public override SourceText GetText(CancellationToken cancellationToken = default) => SourceText.From(m_Text);
    }

    [Fact]
    public void APageWithTemplatesAndAnAppsAttachedPropertyCompiles()
    {
        // The partial class is the part the generated code joins, and Tips.TextProperty backs the
        // attached property local:Tips.Text.
        const string code = @"namespace Demo
{
    public partial class TestPage : Microsoft.UI.Xaml.Controls.Page { }
    public static class Tips { public static Microsoft.UI.Xaml.DependencyProperty TextProperty; }
}";
        // Both templates name a Border "Frame", so they would clash if template names became page
        // fields.
        const string xaml = @"<Page x:Class=""Demo.TestPage""
      xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
      xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""
      xmlns:local=""using:Demo"">
    <Page.Resources>
        <ControlTemplate x:Key=""First"" TargetType=""Button""><Border x:Name=""Frame"" /></ControlTemplate>
        <ControlTemplate x:Key=""Second"" TargetType=""Button""><Border x:Name=""Frame"" /></ControlTemplate>
    </Page.Resources>
    <TextBlock x:Name=""Title"" local:Tips.Text=""hello"" />
</Page>";
        // TRUSTED_PLATFORM_ASSEMBLIES lists the runtime's assemblies separated by the platform's
        // path separator.
        IEnumerable<MetadataReference> references = ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES")).Split(System.IO.Path.PathSeparator)
            .Concat(new[] { "Microsoft.WinUI.dll", "WinRT.Runtime.dll", "Microsoft.Windows.SDK.NET.dll" }.Select(f => System.IO.Path.Combine(AppContext.BaseDirectory, f)))
            .Select(f => MetadataReference.CreateFromFile(f));
        // The output kind is a library because the code has no entry point.
        var compilation = CSharpCompilation.Create("Demo", new[] { CSharpSyntaxTree.ParseText(code) }, references,
            new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));

        CSharpGeneratorDriver.Create(new[] { new XamlGenerator().AsSourceGenerator() }, new AdditionalText[] { new XamlText("TestPage.xaml", xaml) })
            .RunGeneratorsAndUpdateCompilation(compilation, out Compilation output, out ImmutableArray<Diagnostic> diagnostics);

        // This checks only what the generator itself reports.
        Assert.Empty(diagnostics);
        // Warnings are tolerated; only errors fail the test.
        Assert.Empty(output.GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error));
        // names inside a template stay in the template; the page's own names become fields
        INamedTypeSymbol page = output.GetTypeByMetadataName("Demo.TestPage");
        Assert.NotEmpty(page.GetMembers("Title"));
        Assert.Empty(page.GetMembers("Frame"));
    }
}
