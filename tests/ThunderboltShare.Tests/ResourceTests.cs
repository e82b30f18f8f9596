/*
 * Scans the app's C# and XAML sources with a table of regular expressions to collect every
 * resource key the code reads, adds the keys that are composed at run time, and checks them
 * against the en-US .resw. Each collected key must have a non-blank value, and each x:Uid must
 * prefix at least one entry. A second test checks the build output for fixed assets, for the help
 * page of every BasePage type with a PageName, for the help index, and for the embedded EULA.
 */
using System.Text.RegularExpressions;
using System.Xml.Linq;
using ThunderboltShare;
using ThunderboltShare.View;
using ThunderboltShare.Views.Pages;

namespace ThunderboltShare.Tests;

// The app's strings and assets: every key the code and XAML read is in the .resw, every asset is in the output
public class ResourceTests
{
    /// <summary>
    /// Each capture group of a pattern gives a key stem, and every suffix is appended to it. So
    /// LoadBrandedUid("X") yields X_TBS and X_TBE, ShowMessageBoxUID("Y") yields Y_Text, and the
    /// empty suffix keeps the name as it is. The ternary pattern has two groups, so both branches
    /// are collected.
    /// </summary>
    private static readonly (string pattern, string[] suffixes)[] s_KeyReaders =
    {
        (@"(?:LoadString|Localize|BrandUid|LoadUid|LoadBrandedStringSubstitution|GetString)\(\s*[""'](\w+)[""']", new[] { "" }),
        (@"LoadString\(\w+ \? ""(\w+)"" : ""(\w+)""\)", new[] { "" }),
        (@"LoadBrandedUid\(\s*[""'](\w+)[""']", new[] { "_TBS", "_TBE" }),
        (@"ShowMessageBoxUID\(\s*""(\w+)""\s*[,)]", new[] { "_Text" }),
        (@"resourceKey = ""(\w+)""", new[] { "" }),
        (@"AddUserProfileFolder\(""(\w+)""", new[] { "" }),
        (@"new ApplicationBrand\([^,]+, ""(\w+)""", new[] { "" }),
        (@"\{uid:Uid Key=(\w+)\}", new[] { "" }),
        (@"public const string \w+ = ""(\w+)"";", new[] { "" }),
    };

    [Fact]
    public void EveryKeyTheAppReadsIsInTheResources()
    {
        string app = Path.Combine(TestHome.RepositoryRoot(), "001_ThunderboltShare");
        // ToDictionary throws on a duplicated name attribute, so a repeated key fails here. An
        // entry without a value element maps to null, which the blank check below rejects.
        var resources = XDocument.Load(Path.Combine(app, "Strings", "en-US", "Resources.resw")).Root.Elements("data")
            .ToDictionary(d => (string)d.Attribute("name"), d => (string)d.Element("value"));

        var keys = new SortedSet<string>();
        var uids = new SortedSet<string>();
        foreach (string file in Directory.EnumerateFiles(Path.Combine(app, "src"), "*.*", SearchOption.AllDirectories).Where(f => f.EndsWith(".cs") || f.EndsWith(".xaml")))
        {
            string text = File.ReadAllText(file);
            foreach (var (pattern, suffixes) in s_KeyReaders)
            {
                // The constant-declaration pattern is applied only to ResourceLoaderUtil.cs, so
                // string constants in other files are not taken as keys.
                if (pattern.StartsWith("public const") && !file.EndsWith("ResourceLoaderUtil.cs"))
                {
                    continue;
                }
                foreach (Match match in Regex.Matches(text, pattern))
                {
                    // Skip(1) drops group 0, the whole match, and keeps every capture group.
                    foreach (Group group in match.Groups.Cast<Group>().Skip(1))
                    {
                        keys.UnionWith(suffixes.Select(suffix => group.Value + suffix));
                    }
                }
            }
            // Uids are kept apart because a Uid is a prefix of entries such as "Name.Text", not a
            // key itself.
            uids.UnionWith(Regex.Matches(text, @"x:Uid=""(\w+)""").Select(m => m.Groups[1].Value));
        }

        // composed by BaseWindow: "CoreResult" + result (shown when not OK), the icon's generic title, the buttons
        keys.UnionWith(Enum.GetValues<CoreResult>().Where(r => r != CoreResult.OK).Select(r => "CoreResult" + r + "_Text"));
        // Each icon's text plus "_Title", e.g. "Info_Title".
        keys.UnionWith(new[] { DialogIcon.Info, DialogIcon.Warning, DialogIcon.Error }.Select(i => i + "_Title"));
        keys.UnionWith(new[] { "Ok", "Cancel", "Yes", "No", "ToggleSwitch_On", "ToggleSwitch_Off" });

        // This lower bound keeps the checks below from passing on an empty set if the patterns
        // stop matching the calling code.
        Assert.True(keys.Count > 140, "the key readers found only " + keys.Count + " keys");
        // GetValueOrDefault returns null for a missing key, so missing and blank fail alike.
        Assert.Empty(keys.Where(k => string.IsNullOrWhiteSpace(resources.GetValueOrDefault(k))));
        // A Uid such as "Title" passes if any name starts with "Title.".
        Assert.Empty(uids.Where(u => !resources.Keys.Any(k => k.StartsWith(u + "."))));
        // Indexing throws if any of the three names is absent from the resources.
        Assert.Contains("{0}", resources["SyncSummaryFilesSentFmt"] + resources["DriveLabel"] + resources["VersionNotice"]);
    }

    [Fact]
    public void EveryAssetTheAppOpensIsInTheOutput()
    {
        // Assets are looked up beside the test assembly, so they must be copied into the test
        // output.
        string output = AppContext.BaseDirectory;
        foreach (string asset in new[] { "PCSync.ico", "RemoteDesktop On.png", "extended-display-wide.svg", "extended-display-wide-active.svg" })
        {
            Assert.True(File.Exists(Path.Combine(output, "Assets", asset)), asset);
        }

        // the help page of each page the user can come from, and the index
        var pages = typeof(App).Assembly.GetTypes().Where(t => typeof(BasePage).IsAssignableFrom(t))
            .Select(t => t.GetField("PageName")?.GetValue(null) as string).Where(n => n != null).ToList();
        // The types are found by reflection on a public static PageName field, and types without
        // one are dropped. This check also shows that pages were found at all.
        Assert.Contains("ToolsPage", pages);
        // Pages whose help URL is "" are skipped, while Index.html is always checked.
        foreach (string help in pages.Select(HelpPage.GetHelpPageUrl).Where(h => h != "").Append("Index.html"))
        {
            Assert.True(File.Exists(Path.Combine(output, "help", "site", "docs", help)), help);
        }

        using Stream eula = typeof(App).Assembly.GetManifestResourceStream("ThunderboltShare.Assets.EULA.txt");
        // The manifest resource name is the assembly's namespace plus the folder path, and it is
        // null if the file was not embedded.
        Assert.NotNull(eula);
        Assert.Contains("Thunderbolt Share", new StreamReader(eula).ReadToEnd());
    }
}
