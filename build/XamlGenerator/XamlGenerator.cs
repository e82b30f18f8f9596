// Stands in for the WinAppSDK XAML compiler, which cannot run off Windows. For each XAML file with x:Class it
// emits what the compiler's first pass would (the partial class with the root element as its base type, a field
// for each x:Name outside templates, InitializeComponent and, for the App, Main), and it checks what the compiler
// would reject: an element type that does not resolve, an attribute that is no property or event of its element,
// an event handler the class does not define, an {x:Bind} path or function that does not compile, a markup extension
// that is not one. The checks go into a never-called method, so the C# compiler reports what does not resolve.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace ThunderboltShare.Build
{
    [Generator]
    public sealed class XamlGenerator : IIncrementalGenerator
    {
        private const string PresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string CompatibilityNamespace = "http://schemas.openxmlformats.org/markup-compatibility/2006";

        // the CLR namespaces behind the default XAML namespace
        private static readonly string[] s_PresentationClrNamespaces =
        {
            "Microsoft.UI.Xaml.Controls", "Microsoft.UI.Xaml", "Microsoft.UI.Xaml.Controls.Primitives", "Microsoft.UI.Xaml.Media",
            "Microsoft.UI.Xaml.Media.Animation", "Microsoft.UI.Xaml.Media.Imaging", "Microsoft.UI.Xaml.Shapes", "Microsoft.UI.Xaml.Documents",
            "Microsoft.UI.Xaml.Input", "Microsoft.UI.Xaml.Navigation", "Microsoft.UI.Xaml.Automation",
        };

        private static readonly DiagnosticDescriptor s_Error = new DiagnosticDescriptor(
            "TBSXAML01", "XAML error", "{0}", "XAML", DiagnosticSeverity.Error, true);

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var files = context.AdditionalTextsProvider.Where(f => f.Path.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase));
            var projectDirectory = context.AnalyzerConfigOptionsProvider.Select((options, _) =>
                options.GlobalOptions.TryGetValue("build_property.MSBuildProjectDirectory", out string? directory) ? directory : "");
            context.RegisterSourceOutput(files.Combine(projectDirectory).Combine(context.CompilationProvider),
                (output, input) => new XamlFile(output, input.Right, input.Left.Left, input.Left.Right).Generate());
        }

        private sealed class XamlFile
        {
            private readonly SourceProductionContext m_Output;
            private readonly Compilation m_Compilation;
            private readonly AdditionalText m_File;
            private readonly string m_ProjectDirectory;
            private readonly StringBuilder m_Fields = new StringBuilder();
            private readonly StringBuilder m_Checks = new StringBuilder();
            private List<string> m_Ignorable = new List<string>();

            public XamlFile(SourceProductionContext output, Compilation compilation, AdditionalText file, string projectDirectory)
            {
                m_Output = output;
                m_Compilation = compilation;
                m_File = file;
                m_ProjectDirectory = projectDirectory;
            }

            public void Generate()
            {
                XDocument document;
                try
                {
                    document = XDocument.Parse(m_File.GetText()?.ToString() ?? "", LoadOptions.SetLineInfo);
                }
                catch (XmlException ex)
                {
                    Error(null, ex.Message);
                    return;
                }
                XElement root = document.Root!;
                string? className = (string?)root.Attribute(XName.Get("Class", XamlNamespace));
                if (className == null)
                {
                    return;
                }
                m_Ignorable = ((string?)root.Attribute(XName.Get("Ignorable", CompatibilityNamespace)) ?? "")
                    .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(p => root.GetNamespaceOfPrefix(p)?.NamespaceName ?? "").ToList();

                INamedTypeSymbol? baseType = ResolveType(root);
                if (baseType == null)
                {
                    return;
                }
                Visit(root, root, baseType, null);

                int dot = className.LastIndexOf('.');
                string ns = dot < 0 ? "" : className.Substring(0, dot), name = className.Substring(dot + 1);
                string relative = m_ProjectDirectory.Length > 0 ? GetRelativePath(m_ProjectDirectory, m_File.Path) : Path.GetFileName(m_File.Path);
                bool isApp = baseType.ToDisplayString() == "Microsoft.UI.Xaml.Application";

                var source = new StringBuilder();
                source.AppendLine("// <auto-generated>from " + relative + " by the XAML generator</auto-generated>");
                source.AppendLine("#pragma warning disable");
                // an x:Class without a namespace names a class in the global namespace
                source.AppendLine(dot < 0 ? "" : "namespace " + ns);
                source.AppendLine(dot < 0 ? "" : "{");
                source.AppendLine("    partial class " + name + " : " + Global(baseType));
                source.AppendLine("    {");
                source.Append(m_Fields);
                source.AppendLine("        private bool _contentLoaded;");
                source.AppendLine();
                source.AppendLine("        public void InitializeComponent()");
                source.AppendLine("        {");
                source.AppendLine("            if (_contentLoaded) return;");
                source.AppendLine("            _contentLoaded = true;");
                source.AppendLine("            global::Microsoft.UI.Xaml.Application.LoadComponent(this, new global::System.Uri(\"ms-appx:///" + relative + "\"));");
                source.AppendLine("        }");
                if (isApp)
                {
                    source.AppendLine();
                    source.AppendLine("        [global::System.STAThread]");
                    source.AppendLine("        static void Main(string[] args)");
                    source.AppendLine("        {");
                    source.AppendLine("            global::WinRT.ComWrappersSupport.InitializeComWrappers();");
                    source.AppendLine("            global::Microsoft.UI.Xaml.Application.Start(p =>");
                    source.AppendLine("            {");
                    source.AppendLine("                var context = new global::Microsoft.UI.Dispatching.DispatcherQueueSynchronizationContext(global::Microsoft.UI.Dispatching.DispatcherQueue.GetForCurrentThread());");
                    source.AppendLine("                global::System.Threading.SynchronizationContext.SetSynchronizationContext(context);");
                    source.AppendLine("                new " + name + "();");
                    source.AppendLine("            });");
                    source.AppendLine("        }");
                }
                source.AppendLine();
                source.AppendLine("        // never called: the XAML's links to this class, for the C# compiler to check");
                source.AppendLine("        private void __CheckXamlLinks()");
                source.AppendLine("        {");
                source.Append(m_Checks);
                source.AppendLine("        }");
                source.AppendLine("    }");
                source.AppendLine(dot < 0 ? "" : "}");
                m_Output.AddSource(relative.Replace('/', '_').Replace('\\', '_') + ".g.cs", source.ToString());
            }

            private static string GetRelativePath(string directory, string path)
            {
                string full = Path.GetFullPath(path), root = Path.GetFullPath(directory).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
                return (full.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? full.Substring(root.Length) : Path.GetFileName(full)).Replace('\\', '/');
            }

            private static string Global(ITypeSymbol type)
            {
                return type.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat);
            }

            private void Error(XObject? node, string message)
            {
                Location location = Location.None;
                if (node is IXmlLineInfo info && info.HasLineInfo())
                {
                    var position = new LinePosition(info.LineNumber - 1, info.LinePosition - 1);
                    location = Location.Create(m_File.Path, new TextSpan(0, 0), new LinePositionSpan(position, position));
                }
                m_Output.ReportDiagnostic(Diagnostic.Create(s_Error, location, message));
            }

            private IEnumerable<string> ClrNamespaces(XNamespace xmlNamespace)
            {
                string name = xmlNamespace.NamespaceName;
                if (name == PresentationNamespace)
                {
                    return s_PresentationClrNamespaces;
                }
                if (name.StartsWith("using:"))
                {
                    return new[] { name.Substring(6) };
                }
                return Array.Empty<string>();
            }

            private bool IsSkipped(XNamespace xmlNamespace)
            {
                return xmlNamespace.NamespaceName == XamlNamespace || xmlNamespace.NamespaceName == CompatibilityNamespace
                    || m_Ignorable.Contains(xmlNamespace.NamespaceName) || xmlNamespace.NamespaceName.StartsWith("http://schemas.microsoft.com/expression");
            }

            private INamedTypeSymbol? FindType(XNamespace xmlNamespace, string name)
            {
                foreach (string clrNamespace in ClrNamespaces(xmlNamespace))
                {
                    INamedTypeSymbol? type = m_Compilation.GetTypeByMetadataName(clrNamespace + "." + name);
                    if (type != null)
                    {
                        return type;
                    }
                }
                return null;
            }

            private INamedTypeSymbol? ResolveType(XElement element)
            {
                INamedTypeSymbol? type = FindType(element.Name.Namespace, element.Name.LocalName);
                if (type == null)
                {
                    Error(element, string.Format("The type '{0}' of element <{1}> cannot be found", element.Name.LocalName, element.Name));
                }
                return type;
            }

            private static ISymbol? FindMember(INamedTypeSymbol? type, string name)
            {
                for (; type != null; type = type.BaseType)
                {
                    ISymbol? member = type.GetMembers(name).FirstOrDefault(m => m is IPropertySymbol || m is IEventSymbol || m is IFieldSymbol);
                    if (member != null)
                    {
                        return member;
                    }
                }
                return null;
            }

            // element: the XAML element; type: its CLR type; dataType: the x:DataType of the enclosing DataTemplate
            private void Visit(XElement element, XElement root, INamedTypeSymbol type, INamedTypeSymbol? dataType)
            {
                foreach (XAttribute attribute in element.Attributes())
                {
                    VisitAttribute(element, root, type, dataType, attribute);
                }

                INamedTypeSymbol? childDataType = dataType;
                string? templateType = (string?)element.Attribute(XName.Get("DataType", XamlNamespace));
                if (templateType != null)
                {
                    childDataType = ResolvePrefixedType(element, templateType);
                }

                foreach (XElement child in element.Elements())
                {
                    if (IsSkipped(child.Name.Namespace))
                    {
                        continue;
                    }
                    int dot = child.Name.LocalName.IndexOf('.');
                    if (dot > 0)
                    {
                        // property element: Owner.Property
                        INamedTypeSymbol? owner = FindType(child.Name.Namespace, child.Name.LocalName.Substring(0, dot));
                        string property = child.Name.LocalName.Substring(dot + 1);
                        if (owner == null)
                        {
                            Error(child, "The type of property element <" + child.Name.LocalName + "> cannot be found");
                        }
                        else if (FindMember(owner, property) is IPropertySymbol)
                        {
                            m_Checks.AppendLine("            _ = nameof(" + Global(owner) + "." + property + ");");
                        }
                        else
                        {
                            m_Checks.AppendLine("            _ = " + Global(owner) + "." + property + "Property;");
                        }
                        foreach (XElement value in child.Elements().Where(e => !IsSkipped(e.Name.Namespace)))
                        {
                            VisitElement(value, root, childDataType);
                        }
                    }
                    else
                    {
                        VisitElement(child, root, childDataType);
                    }
                }
            }

            private void VisitElement(XElement element, XElement root, INamedTypeSymbol? dataType)
            {
                INamedTypeSymbol? type = ResolveType(element);
                if (type != null)
                {
                    Visit(element, root, type, dataType);
                }
            }

            private INamedTypeSymbol? ResolvePrefixedType(XElement element, string prefixedName)
            {
                int colon = prefixedName.IndexOf(':');
                XNamespace? xmlNamespace = colon < 0 ? element.GetDefaultNamespace() : element.GetNamespaceOfPrefix(prefixedName.Substring(0, colon));
                INamedTypeSymbol? type = xmlNamespace == null ? null : FindType(xmlNamespace, prefixedName.Substring(colon + 1));
                if (type == null)
                {
                    Error(element, "The type '" + prefixedName + "' cannot be found");
                }
                return type;
            }

            private void VisitAttribute(XElement element, XElement root, INamedTypeSymbol type, INamedTypeSymbol? dataType, XAttribute attribute)
            {
                string name = attribute.Name.LocalName;
                string value = attribute.Value;
                bool inTemplate = dataType != null || element.Ancestors().Any(a => IsTemplate(FindType(a.Name.Namespace, a.Name.LocalName)));
                if (name == "Name" && !attribute.IsNamespaceDeclaration && !inTemplate && element != root
                    && (attribute.Name.Namespace == XNamespace.None || attribute.Name.NamespaceName == XamlNamespace))
                {
                    AddField(element, type, value);
                }
                if (attribute.IsNamespaceDeclaration || IsSkipped(attribute.Name.Namespace))
                {
                    return;
                }

                int dot = name.IndexOf('.');
                if (dot > 0)
                {
                    // attached property: Owner.Property needs Owner.PropertyProperty; a prefixed owner is in the attribute's namespace
                    INamedTypeSymbol? owner = FindType(attribute.Name.Namespace == XNamespace.None ? element.GetDefaultNamespace() : attribute.Name.Namespace, name.Substring(0, dot))
                        ?? ResolvePrefixedTypeQuietly(element, name.Substring(0, dot));
                    if (owner == null)
                    {
                        Error(attribute, "The owner of attached property '" + name + "' cannot be found");
                        return;
                    }
                    m_Checks.AppendLine("            _ = " + Global(owner) + "." + name.Substring(dot + 1) + "Property;");
                }
                else
                {
                    ISymbol? member = FindMember(type, name);
                    if (member is IEventSymbol)
                    {
                        if (!value.StartsWith("{"))
                        {
                            m_Checks.AppendLine("            ((" + Global(type) + ")null!)." + name + " += this." + value + ";");
                        }
                        return;
                    }
                    m_Checks.AppendLine("            _ = nameof(" + Global(type) + "." + name + ");");
                }

                if (value.StartsWith("{") && !value.StartsWith("{}"))
                {
                    CheckMarkupExtension(element, attribute, dataType);
                }
            }

            // a DataTemplate, ControlTemplate or ItemsPanelTemplate: the names inside it are the template's own
            private static bool IsTemplate(INamedTypeSymbol? type)
            {
                for (; type != null; type = type.BaseType)
                {
                    if (type.ToDisplayString() == "Microsoft.UI.Xaml.FrameworkTemplate")
                    {
                        return true;
                    }
                }
                return false;
            }

            private INamedTypeSymbol? ResolvePrefixedTypeQuietly(XElement element, string prefixedName)
            {
                int colon = prefixedName.IndexOf(':');
                XNamespace? xmlNamespace = colon < 0 ? null : element.GetNamespaceOfPrefix(prefixedName.Substring(0, colon));
                return xmlNamespace == null ? null : FindType(xmlNamespace, prefixedName.Substring(colon + 1));
            }

            private void AddField(XElement element, INamedTypeSymbol type, string name)
            {
                m_Fields.AppendLine("        private " + Global(type) + " " + name + ";");
            }

            private void CheckMarkupExtension(XElement element, XAttribute attribute, INamedTypeSymbol? dataType)
            {
                string body = attribute.Value.Substring(1, attribute.Value.Length - 2).Trim();
                int space = body.IndexOf(' ');
                string extension = space < 0 ? body : body.Substring(0, space);
                string arguments = space < 0 ? "" : body.Substring(space + 1);

                if (extension == "x:Bind")
                {
                    string? path = null;
                    foreach (string part in SplitArguments(arguments))
                    {
                        int equals = TopLevelIndexOf(part, '=');
                        if (equals < 0)
                        {
                            path = part;
                        }
                        else if (part.Substring(0, equals).Trim() == "Path")
                        {
                            path = part.Substring(equals + 1).Trim();
                        }
                    }
                    if (string.IsNullOrEmpty(path))
                    {
                        return;
                    }
                    string expression = TranslateBinding(element, path!);
                    if (dataType == null)
                    {
                        m_Checks.AppendLine("            _ = " + expression + ";");
                    }
                    else if (Regex.IsMatch(path!, @"^[A-Za-z_][\w.]*$"))
                    {
                        m_Checks.AppendLine("            _ = ((" + Global(dataType) + ")null!)." + expression + ";");
                    }
                    else
                    {
                        Error(attribute, "Only property paths are supported in a DataTemplate's x:Bind: " + path);
                    }
                    return;
                }

                int colon = extension.IndexOf(':');
                if (colon < 0 || extension.StartsWith("x:"))
                {
                    return;
                }
                // a markup extension of the app: the class (or ...Extension) with its named arguments
                XNamespace? xmlNamespace = element.GetNamespaceOfPrefix(extension.Substring(0, colon));
                string typeName = extension.Substring(colon + 1);
                INamedTypeSymbol? type = xmlNamespace == null ? null : (FindType(xmlNamespace, typeName) ?? FindType(xmlNamespace, typeName + "Extension"));
                if (type == null)
                {
                    Error(attribute, "The markup extension '" + extension + "' cannot be found");
                    return;
                }
                var assignments = new List<string>();
                foreach (string part in SplitArguments(arguments))
                {
                    int equals = TopLevelIndexOf(part, '=');
                    if (equals < 0)
                    {
                        Error(attribute, "Markup extension '" + extension + "' takes named arguments only: '" + part + "'");
                        return;
                    }
                    assignments.Add(part.Substring(0, equals).Trim() + " = \"" + part.Substring(equals + 1).Trim().Trim('\'') + "\"");
                }
                m_Checks.AppendLine("            _ = (global::Microsoft.UI.Xaml.Markup.MarkupExtension)new " + Global(type) + " { " + string.Join(", ", assignments) + " };");
            }

            private static IEnumerable<string> SplitArguments(string arguments)
            {
                int depth = 0, start = 0;
                bool quoted = false;
                for (int i = 0; i < arguments.Length; i++)
                {
                    char c = arguments[i];
                    if (c == '\'')
                    {
                        quoted = !quoted;
                    }
                    else if (!quoted && c == '(')
                    {
                        depth++;
                    }
                    else if (!quoted && c == ')')
                    {
                        depth--;
                    }
                    else if (!quoted && depth == 0 && c == ',')
                    {
                        yield return arguments.Substring(start, i - start).Trim();
                        start = i + 1;
                    }
                }
                string last = arguments.Substring(start).Trim();
                if (last.Length > 0)
                {
                    yield return last;
                }
            }

            private static int TopLevelIndexOf(string text, char wanted)
            {
                int depth = 0;
                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] == '(' || text[i] == '\'')
                    {
                        depth++;
                    }
                    else if (text[i] == ')')
                    {
                        depth--;
                    }
                    else if (text[i] == wanted && depth == 0)
                    {
                        return i;
                    }
                }
                return -1;
            }

            // x:Bind path or function to C#: 'text' literals, x:True/x:False/x:Null, prefix:Type to the CLR type
            private string TranslateBinding(XElement element, string path)
            {
                var result = new StringBuilder();
                for (int i = 0; i < path.Length; i++)
                {
                    if (path[i] == '\'')
                    {
                        int end = path.IndexOf('\'', i + 1);
                        if (end < 0)
                        {
                            Error(element, "A string literal in the x:Bind path is not closed: " + path);
                            end = path.Length;
                        }
                        result.Append('"').Append(path.Substring(i + 1, end - i - 1).Replace("\"", "\\\"")).Append('"');
                        i = end;
                        continue;
                    }
                    Match prefixed = Regex.Match(path.Substring(i), @"^([A-Za-z_]\w*):([A-Za-z_]\w*)");
                    if (prefixed.Success && (i == 0 || !char.IsLetterOrDigit(path[i - 1])))
                    {
                        string prefix = prefixed.Groups[1].Value, name = prefixed.Groups[2].Value;
                        if (prefix == "x")
                        {
                            result.Append(name == "True" ? "true" : name == "False" ? "false" : "null");
                        }
                        else
                        {
                            XNamespace? xmlNamespace = element.GetNamespaceOfPrefix(prefix);
                            INamedTypeSymbol? type = xmlNamespace == null ? null : FindType(xmlNamespace, name);
                            result.Append(type != null ? Global(type) : prefix + "_" + name);
                        }
                        i += prefixed.Length - 1;
                        continue;
                    }
                    result.Append(path[i]);
                }
                return result.ToString();
            }
        }
    }
}
