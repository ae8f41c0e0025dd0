/*
 * Checks the control center's C# sources and XAML against each other as text. Resource keys used
 * in code or XAML must exist in Resources.xaml, keys formatted with arguments must contain {0},
 * and listed pages must have title and description keys. Registered page view models need data
 * templates, buttons whose command reads its parameter must pass one, and binding paths must name
 * properties the view model types have. Files are found through RepositoryRoot and read again in
 * each test. SourceTypes builds a map from class name to base type and public property types,
 * which CheckBindings walks element by element.
 */
using System;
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
        /// <summary>
        /// Project folder names under the repository root; the tests read each one's src folder,
        /// and one test reads the whole ControlCenter folder.
        /// </summary>
        private const string Gui = "PRIVITIA.Welfare.LifecareInstaller.Common.Gui";
        private const string ControlCenter = "PRIVITIA.Welfare.LifecareInstaller.ControlCenter";
        /// <summary>
        /// The XAML language namespace, used to read x:Key attributes.
        /// </summary>
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        // The C# literals asked for through ResourceHandler, and the {DynamicResource}/{StaticResource} keys of the
        // XAML that the file does not declare itself.
        [TestMethod]
        public void EveryLiteralStringAndColorKeyAndXamlResourceKeyOf016And017_IsInTheDictionary()
        {
            var keys = DictionaryKeys();
            // Keys come from {DynamicResource X}, {StaticResource X} or ResourceKey=X. A key is
            // dropped when the same file contains x:Key="X" anywhere, since the test is a plain
            // Contains on the whole file text.
            var xamlKeys = new[] { Gui, ControlCenter }
                .SelectMany(p => Directory.GetFiles(Path.Combine(RepositoryRoot, p, "src"), "*.xaml", SearchOption.AllDirectories))
                .Select(File.ReadAllText)
                .SelectMany(x => Regex.Matches(x, @"\{(?:Dynamic|Static)Resource\s+(?:ResourceKey=)?([\w.]+)\s*\}").Cast<Match>()
                    .Select(m => m.Groups[1].Value)
                    .Where(k => !x.Contains("x:Key=\"" + k + "\"")));
            // Matches calls such as .GetString("Key"), .GetColor("Key") or .GetColorString("Key")
            // whose first argument is a string literal; keys built at run time do not match.
            var missing = Sources(Gui, ControlCenter)
                .SelectMany(s => Regex.Matches(s, @"\.Get(?:String|Color|ColorString)\(\s*""([^""]+)""").Cast<Match>())
                .Select(m => m.Groups[1].Value)
                .Concat(xamlKeys)
                .Where(k => !keys.ContainsKey(k))
                .Distinct().ToList();

            // Listing every missing key in the message shows all of them in one run.
            Assert.AreEqual(0, missing.Count, "missing: " + string.Join(", ", missing));
        }

        [TestMethod]
        public void KeysCalledWithArguments_HavePlaceholders()
        {
            var keys = DictionaryKeys();
            // A literal key followed by a comma means the call passes format arguments.
            var withArgs = Sources(Gui, ControlCenter)
                .SelectMany(s => Regex.Matches(s, @"\.GetString\(\s*""([^""]+)""\s*,").Cast<Match>())
                .Select(m => m.Groups[1].Value).Distinct();

            foreach (var key in withArgs)
            {
                // The indexer throws for a key absent from the dictionary; the first test reports
                // such keys by name.
                StringAssert.Contains(keys[key], "{0}", key);
            }
        }

        [TestMethod]
        public void EveryPageOfTheListPages_HasTitleAndDescription()
        {
            var keys = DictionaryKeys();
            var sources = Sources(ControlCenter).ToList();
            // Two forms are matched. new NavigationItem(ResourceHandler, "Key" uses the literal as
            // the key. new NavigationItem(ResourceHandler, new X( takes the key from X's Name
            // through PageName.
            var pages = sources
                .SelectMany(s => Regex.Matches(s, @"new NavigationItem\(ResourceHandler, (?:""(\w+)""|new (\w+)\()").Cast<Match>())
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value : PageName(m.Groups[2].Value))
                .Distinct().ToList();

            // The lower bound makes the test fail if the pattern finds almost nothing, instead of
            // the loop passing with no pages checked.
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
            // The view models that ApplicationViewModel registers through PageViewModels.Add(new
            // X(.
            var viewModels = Regex.Matches(Read(ControlCenter, "src", "ViewModels", "ApplicationViewModel.cs"), @"PageViewModels\.Add\(new (\w+)\(")
                .Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            // Every DataTemplate in the project becomes "key datatype" text, for example "FooPage
            // {x:Type vm:FooViewModel}". An absent attribute adds nothing, so the text can start
            // with the space.
            var templates = Directory.GetFiles(Path.Combine(RepositoryRoot, ControlCenter), "*.xaml", SearchOption.AllDirectories)
                .SelectMany(f => XDocument.Load(f).Descendants().Where(e => e.Name.LocalName == "DataTemplate"))
                .Select(e => (string)e.Attribute(Xaml + "Key") + " " + (string)e.Attribute("DataType"))
                .ToList();

            Assert.IsTrue(viewModels.Count > 20);
            // A template matches by a key of "<Name>Page" followed by the space, so the key must
            // be exact. It also matches when its DataType ends with the view model's name after
            // ':' or whitespace, with an optional closing brace, as in "{x:Type vm:FooViewModel}".
            var missing = viewModels.Where(vm => !templates.Any(t =>
                t.StartsWith(PageName(vm) + "Page ") || Regex.IsMatch(t, @"[:\s]" + vm + @"\}?$"))).ToList();
            Assert.AreEqual(0, missing.Count, "no DataTemplate for: " + string.Join(", ", missing));
        }

        // A command that casts its parameter (or reads it) throws or does nothing with none: "<X>View.xaml"'s buttons
        // against "<X>ViewModel.cs"'s command properties.
        [TestMethod]
        public void EveryButtonWhoseCommandReadsItsParameter_PassesOne()
        {
            // Each FooView.xaml is paired with FooViewModel.cs by appending Model to its file
            // name.
            var views = Directory.GetFiles(Path.Combine(RepositoryRoot, ControlCenter, "src", "Views"), "*View.xaml");
            var missing = views.SelectMany(view =>
            {
                var viewModel = Read(ControlCenter, "src", "ViewModels", Path.GetFileNameWithoutExtension(view) + "Model.cs");
                // Takes Button tags with Command="{Binding Name}" and drops those that already set
                // CommandParameter.
                return Regex.Matches(File.ReadAllText(view), @"<Button [^>]*Command=""\{Binding (\w+)\}""[^>]*>").Cast<Match>()
                    .Where(button => !button.Value.Contains("CommandParameter="))
                    .Select(button => button.Groups[1].Value)
                    .Where(command => Regex.IsMatch(Regex.Match(viewModel, @"ICommand " + command + @"\b(?:(?!\n\s*(?:public|private|protected)\s).)*", RegexOptions.Singleline).Value,
                        @"\(\w+\)\s*(?:param|p)\b|\b(?:param|p)\.\w"))
                    .Select(command => Path.GetFileName(view) + " " + command);
            }).ToList();

            Assert.AreEqual(0, missing.Count, "no CommandParameter: " + string.Join(", ", missing));
        }

        // Each view against its view model as 015's, 016's and 017's sources declare them: every step of a binding's
        // path is a property of the type of the step before (inside an item template, of the item type), no DataGrid
        // lists strings (its one generated column would show their Length) and every ComboBox sets what is chosen.
        [TestMethod]
        public void EveryViewBindsWhatItsViewModelHas_ShowsStringsAsText_AndItsComboBoxesSetTheChoice()
        {
            // Types from the common, GUI and control center sources, so bindings into view model
            // base classes and models from any of the three resolve.
            var types = SourceTypes("PRIVITIA.Welfare.LifecareInstaller.Common", Gui, ControlCenter);
            var faults = new List<string>();
            var views = Directory.GetFiles(Path.Combine(RepositoryRoot, ControlCenter, "src", "Views"), "*View.xaml")
                .Concat(new[] { Path.Combine(RepositoryRoot, ControlCenter, "src", "MainWindow.xaml") });
            foreach (var view in views)
            {
                var name = Path.GetFileNameWithoutExtension(view);
                // MainWindow binds to ApplicationViewModel, and each FooView binds to
                // FooViewModel.
                var viewModel = name == "MainWindow" ? "ApplicationViewModel" : name + "Model";
                // Context and view model start equal: the root's bindings resolve against the
                // view's own view model.
                CheckBindings(XDocument.Load(view).Root, viewModel, viewModel, types, Path.GetFileName(view), faults);
            }

            Assert.AreEqual(0, faults.Count, string.Join("; ", faults));
        }

        /// <summary>
        /// Walks one element and then its children, with context as the type their bindings resolve
        /// against. For each {Binding path} attribute it follows the path step by step through
        /// PropertyType and records a fault when a known type lacks a step. After an ItemsSource
        /// binding, the item type becomes the context for that element's property-element children,
        /// and a DataGrid over strings or a ComboBox without a selection attribute is a fault.
        /// </summary>
        private static void CheckBindings(XElement element, string context, string viewModel, Dictionary<string, SourceType> types, string view, List<string> faults)
        {
            string itemType = null;
            foreach (var attribute in element.Attributes())
            {
                // Group 1 is the dotted path, empty for {Binding}; group 2 is the rest, such as
                // RelativeSource or Converter settings.
                var binding = Regex.Match(attribute.Value, @"^\{Binding\s*(?:Path=)?([\w.]*)(.*)\}$");
                if (!binding.Success) continue;
                var path = binding.Groups[1].Value;
                var type = context;
                if (binding.Groups[2].Value.Contains("RelativeSource"))
                {
                    // Only DataContext.X through a UserControl ancestor is checked, against the
                    // view's own view model; other relative sources are skipped.
                    if (!path.StartsWith("DataContext.") || !binding.Groups[2].Value.Contains("AncestorType=UserControl")) continue;
                    type = viewModel;
                    path = path.Substring("DataContext.".Length);
                }
                else if (Regex.IsMatch(binding.Groups[2].Value, @"\b(?:ElementName|Source)=")) continue;

                foreach (var step in path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // The walk stops once a step's type is unknown, for example a framework type,
                    // so only types declared in the sources are checked.
                    if (type == null || !types.ContainsKey(type)) break;
                    var next = PropertyType(types, type, step);
                    if (next == string.Empty) faults.Add(view + ": " + type + " has no " + step);
                    // An empty result means the property is known to be missing; null means it
                    // cannot be decided, which ends the walk without a fault.
                    type = string.IsNullOrEmpty(next) ? null : next;
                }

                if (attribute.Name.LocalName != "ItemsSource") continue;
                // For an ItemsSource bound to an ObservableCollection<Row> the item type is Row. A
                // type that is neither such a collection nor an array, or an unresolved path,
                // gives null.
                itemType = ItemType(type);
                if (element.Name.LocalName == "DataGrid" && itemType == "string") faults.Add(view + ": DataGrid over strings " + path);
                if (element.Name.LocalName == "ComboBox" && !element.Attributes().Any(a => Regex.IsMatch(a.Name.LocalName, "^(?:SelectedItem|SelectedValue|SelectedIndex|Text)$")))
                    faults.Add(view + ": ComboBox sets nothing " + path);
            }

            var itemsHost = element.Attribute("ItemsSource") != null;
            foreach (var child in element.Elements())
            {
                // Property elements such as DataGrid.Columns of an items host resolve against the
                // item type; all other children keep the outer context.
                var inItems = itemsHost && child.Name.LocalName.StartsWith(element.Name.LocalName + ".");
                CheckBindings(child, inItems ? itemType : context, viewModel, types, view, faults);
            }
        }

        // A property's type as its declaration names it; "" when the type and every type it derives from are known and
        // lack it; null when it may come from a type outside the sources.
        private static string PropertyType(Dictionary<string, SourceType> types, string type, string property)
        {
            // Follows the Base chain through source-declared types, and the first one that
            // declares the property wins.
            for (SourceType declared; types.TryGetValue(type, out declared); type = declared.Base)
            {
                string propertyType;
                if (declared.Properties.TryGetValue(property, out propertyType)) return propertyType;
                // A source type with no base recorded ends the chain, so the property is known to
                // be absent.
                if (declared.Base == null) return string.Empty;
            }
            return Regex.IsMatch(type, "^I[A-Z]") ? string.Empty : null;
        }

        private static string ItemType(string collectionType)
        {
            // Matches names ending in Collection, List or Enumerable with one type argument, such
            // as List<Row> or IEnumerable<Row>, and arrays such as Row[]. A null input is matched
            // as empty and gives null.
            var item = Regex.Match(collectionType ?? string.Empty, @"^(?:\w*(?:Collection|List|Enumerable)<(\w+)>|(\w+)\[\])$");
            return item.Groups[1].Success ? item.Groups[1].Value : item.Groups[2].Success ? item.Groups[2].Value : null;
        }

        private class SourceType
        {
            /// <summary>
            /// The last name segment of the first type written after the colon; it may be an
            /// interface.
            /// </summary>
            public string Base;
            /// <summary>
            /// Property name to its type text as declared, without namespace or '?', for example
            /// "ObservableCollection&lt;Row&gt;".
            /// </summary>
            public readonly Dictionary<string, string> Properties = new Dictionary<string, string>();
        }

        /// <summary>
        /// Group 1 is the class name, with generic parameters skipped; group 2 is the last segment
        /// of the first base after the colon. The match ends at the opening brace, and [^{;]* lets
        /// further bases and where clauses pass but stops at ';'.
        /// </summary>
        private static readonly Regex TypeDeclaration = new Regex(@"\bclass\s+(\w+)(?:<[^>{]*>)?\s*(?::\s*(?:[\w]+\.)*(\w+))?[^{;]*\{");

        // The classes of the sources by name (partial ones joined): the first type each names after its colon,
        // and its public properties outside its nested classes.
        private static Dictionary<string, SourceType> SourceTypes(params string[] parts)
        {
            var types = new Dictionary<string, SourceType>();
            foreach (var source in Sources(parts))
            {
                foreach (Match declaration in TypeDeclaration.Matches(source))
                {
                    // Index plus Length minus 1 is the class body's opening brace.
                    var body = Block(source, declaration.Index + declaration.Length - 1);
                    // Each nested class body is replaced by ';', so its properties are not
                    // credited to the outer class. The next search starts one past the last match,
                    // and a replaced class no longer matches because no '{' follows it.
                    for (var nested = TypeDeclaration.Match(body, 1); nested.Success; nested = TypeDeclaration.Match(body, nested.Index + 1))
                    {
                        var open = nested.Index + nested.Length - 1;
                        body = body.Remove(open, Block(body, open).Length).Insert(open, ";");
                    }

                    SourceType type;
                    // Partial classes share one entry, keyed by the bare class name.
                    if (!types.TryGetValue(declaration.Groups[1].Value, out type)) types[declaration.Groups[1].Value] = type = new SourceType();
                    // A later declaration without a base keeps the base that an earlier one set.
                    if (declaration.Groups[2].Success) type.Base = declaration.Groups[2].Value;
                    // Public properties written with { or =>, optionally override, virtual, new,
                    // static or abstract. The namespace and a trailing '?' are dropped from the
                    // type, so "public System.Int32? Count { get; }" records Count as Int32.
                    // Methods and plain fields do not match, since '(' or ';' follows their name.
                    foreach (Match property in Regex.Matches(body, @"\bpublic\s+(?:(?:override|virtual|new|static|abstract)\s+)*(?:[\w]+\.)*([\w]+(?:<[\w.,\s<>]*>)?(?:\[\])?)\??\s+(\w+)\s*(?:\{|=>)"))
                    {
                        type.Properties[property.Groups[2].Value] = property.Groups[1].Value;
                    }
                }
            }
            return types;
        }

        // From an opening brace to the one that closes it.
        private static string Block(string source, int open)
        {
            // Depth rises at each '{' and falls at each '}'; the close brace that brings it back
            // to 0 ends the block, and the substring includes both braces.
            var depth = 0;
            for (var i = open; i < source.Length; i++)
            {
                if (source[i] == '{') depth++;
                else if (source[i] == '}' && --depth == 0) return source.Substring(open, i - open + 1);
            }
            // With no matching close brace, the rest of the text is returned.
            return source.Substring(open);
        }

        // The Name a page view model gives itself (its resource key, and "<Name>Page" its template's key).
        private static string PageName(string viewModel)
        {
            var source = Read(ControlCenter, "src", "ViewModels", viewModel + ".cs");
            // Matches "override string Name => "X"", "override string Name { get { return "X"; }
            // }" and the $"X" form; \W+ skips the arrow or the braces. With no match the result is
            // an empty string.
            return Regex.Match(source, @"override string Name\W+(?:get\W+return\s+)?\$?""(\w+)""").Groups[1].Value;
        }

        private static Dictionary<string, string> DictionaryKeys()
        {
            // Each top-level element of Resources.xaml maps its x:Key to its text; ToDictionary
            // throws on a duplicate key or on an element without one.
            return XDocument.Load(Path.Combine(RepositoryRoot, ControlCenter, "src", "Resources", "Resources.xaml"))
                .Root.Elements()
                .ToDictionary(e => (string)e.Attribute(Xaml + "Key"), e => e.Value);
        }

        private static IEnumerable<string> Sources(params string[] parts)
        {
            // Every .cs file under each project's src folder, subfolders included, read whole. The
            // query is lazy, so the files are read when it is enumerated.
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
                // Evaluated on every access, so each use searches the disk again.
                return FindRoot(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)) ?? FindRoot(SourceDirectory());
            }
        }

        private static string FindRoot(string directory)
        {
            // Walks up until Parent is null at the root of the drive.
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
            // CallerFilePath fills in this source file's path at compile time when no argument is
            // given.
            return Path.GetDirectoryName(path);
        }
    }
}
