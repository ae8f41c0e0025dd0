using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Tests
{
    /// <summary>
    /// Reads 016's and 017's sources and XAML as text (WPF does not load under Mono): every key the code
    /// asks ResourceHandler for, or the XAML names as a resource, is in 017's resource dictionary, every page
    /// has its view, and every button whose command reads its parameter gives it one.
    /// </summary>
    [TestClass]
    public class ResourceDictionaryTest
    {
        private const string Gui = "016_PRIVITIAWelfareLifecareInstaller";
        private const string ControlCenter = "017_PRIVITIAWelfareLifecareInstaller";
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        // The C# literals asked for through ResourceHandler, and the {DynamicResource}/{StaticResource} keys of the
        // XAML that the file does not declare itself.
        [TestMethod]
        public void EveryLiteralStringAndColorKeyAndXamlResourceKeyOf016And017_IsInTheDictionary()
        {
            var keys = DictionaryKeys();
            var xamlKeys = new[] { Gui, ControlCenter }
                .SelectMany(p => Directory.GetFiles(Path.Combine(RepositoryRoot, p, "src"), "*.xaml", SearchOption.AllDirectories))
                .Select(File.ReadAllText)
                .SelectMany(x => Regex.Matches(x, @"\{(?:Dynamic|Static)Resource\s+(?:ResourceKey=)?([\w.]+)\s*\}").Cast<Match>()
                    .Select(m => m.Groups[1].Value)
                    .Where(k => !x.Contains("x:Key=\"" + k + "\"")));
            var missing = Sources(Gui, ControlCenter)
                .SelectMany(s => Regex.Matches(s, @"\.Get(?:String|Color|ColorString)\(\s*""([^""]+)""").Cast<Match>())
                .Select(m => m.Groups[1].Value)
                .Concat(xamlKeys)
                .Where(k => !keys.ContainsKey(k))
                .Distinct().ToList();

            Assert.AreEqual(0, missing.Count, "missing: " + string.Join(", ", missing));
        }

        [TestMethod]
        public void KeysCalledWithArguments_HavePlaceholders()
        {
            var keys = DictionaryKeys();
            var withArgs = Sources(Gui, ControlCenter)
                .SelectMany(s => Regex.Matches(s, @"\.GetString\(\s*""([^""]+)""\s*,").Cast<Match>())
                .Select(m => m.Groups[1].Value).Distinct();

            foreach (var key in withArgs)
            {
                StringAssert.Contains(keys[key], "{0}", key);
            }
        }

        [TestMethod]
        public void EveryPageOfTheListPages_HasTitleAndDescription()
        {
            var keys = DictionaryKeys();
            var sources = Sources(ControlCenter).ToList();
            var pages = sources
                .SelectMany(s => Regex.Matches(s, @"new NavigationItem\(ResourceHandler, (?:""(\w+)""|new (\w+)\()").Cast<Match>())
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value : PageName(m.Groups[2].Value))
                .Distinct().ToList();

            Assert.IsTrue(pages.Count > 20);
            foreach (var page in pages)
            {
                Assert.IsTrue(keys.ContainsKey(page), page);
                Assert.IsTrue(keys.ContainsKey(page + "Description"), page + "Description");
            }
        }

        [TestMethod]
        public void EveryPageApplicationViewModelRegisters_HasADataTemplate()
        {
            var viewModels = Regex.Matches(Read(ControlCenter, "src", "ViewModels", "ApplicationViewModel.cs"), @"PageViewModels\.Add\(new (\w+)\(")
                .Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            var templates = Directory.GetFiles(Path.Combine(RepositoryRoot, ControlCenter), "*.xaml", SearchOption.AllDirectories)
                .SelectMany(f => XDocument.Load(f).Descendants().Where(e => e.Name.LocalName == "DataTemplate"))
                .Select(e => (string)e.Attribute(Xaml + "Key") + " " + (string)e.Attribute("DataType"))
                .ToList();

            Assert.IsTrue(viewModels.Count > 20);
            var missing = viewModels.Where(vm => !templates.Any(t =>
                t.StartsWith(PageName(vm) + "Page ") || Regex.IsMatch(t, @"[:\s]" + vm + @"\}?$"))).ToList();
            Assert.AreEqual(0, missing.Count, "no DataTemplate for: " + string.Join(", ", missing));
        }

        // A command that casts its parameter (or reads it) throws or does nothing with none: "<X>View.xaml"'s buttons
        // against "<X>ViewModel.cs"'s command properties.
        [TestMethod]
        public void EveryButtonWhoseCommandReadsItsParameter_PassesOne()
        {
            var views = Directory.GetFiles(Path.Combine(RepositoryRoot, ControlCenter, "src", "Views"), "*View.xaml");
            var missing = views.SelectMany(view =>
            {
                var viewModel = Read(ControlCenter, "src", "ViewModels", Path.GetFileNameWithoutExtension(view) + "Model.cs");
                return Regex.Matches(File.ReadAllText(view), @"<Button [^>]*Command=""\{Binding (\w+)\}""[^>]*>").Cast<Match>()
                    .Where(button => !button.Value.Contains("CommandParameter="))
                    .Select(button => button.Groups[1].Value)
                    .Where(command => Regex.IsMatch(Regex.Match(viewModel, @"ICommand " + command + @"\b(?:(?!\n\s*(?:public|private|protected)\s).)*", RegexOptions.Singleline).Value,
                        @"\(\w+\)\s*(?:param|p)\b|\b(?:param|p)\.\w"))
                    .Select(command => Path.GetFileName(view) + " " + command);
            }).ToList();

            Assert.AreEqual(0, missing.Count, "no CommandParameter: " + string.Join(", ", missing));
        }

        // The Name a page view model gives itself (its resource key, and "<Name>Page" its template's key).
        private static string PageName(string viewModel)
        {
            var source = Read(ControlCenter, "src", "ViewModels", viewModel + ".cs");
            return Regex.Match(source, @"override string Name\W+(?:get\W+return\s+)?\$?""(\w+)""").Groups[1].Value;
        }

        private static Dictionary<string, string> DictionaryKeys()
        {
            return XDocument.Load(Path.Combine(RepositoryRoot, ControlCenter, "src", "Resources", "Resources.xaml"))
                .Root.Elements()
                .ToDictionary(e => (string)e.Attribute(Xaml + "Key"), e => e.Value);
        }

        private static IEnumerable<string> Sources(params string[] parts)
        {
            return parts
                .SelectMany(p => Directory.GetFiles(Path.Combine(RepositoryRoot, p, "src"), "*.cs", SearchOption.AllDirectories))
                .Select(File.ReadAllText);
        }

        private static string Read(params string[] path)
        {
            return File.ReadAllText(Path.Combine(new[] { RepositoryRoot }.Concat(path).ToArray()));
        }

        // Up from the test assembly to the folder holding Welfare.sln; from this source file when the
        // build's output lies outside the repository (WELFARE_ARTIFACTS).
        private static string RepositoryRoot
        {
            get
            {
                return FindRoot(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)) ?? FindRoot(SourceDirectory());
            }
        }

        private static string FindRoot(string directory)
        {
            for (var dir = new DirectoryInfo(directory); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "Welfare.sln")))
                {
                    return dir.FullName;
                }
            }
            return null;
        }

        private static string SourceDirectory([CallerFilePath] string path = null)
        {
            return Path.GetDirectoryName(path);
        }
    }
}
