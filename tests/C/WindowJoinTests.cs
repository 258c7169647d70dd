/*
 * Reads MainWindow.xaml.cs and XAML files under src as text and checks, with regular expressions,
 * the names that WPF and the Messenger join only by string. Every token the window registers must
 * be sent when the view models' commands run. Every text key it or its views look up must be
 * defined in each language dictionary. Every binding path in each view must name a property of the
 * type bound to it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Xml;
using GalaSoft.MvvmLight.Messaging;
using ViewModels;
using Xunit;

namespace Tests.C
{
    /// <summary>
    /// What joins the window to its jobs, read from the sources MainWindow is built from: the
    /// Messenger tokens it registers and the text resources it and its views look up.
    /// </summary>
    public class WindowJoinTests
    {
        // CodeBase: the test runner may run a shadow copy of the assembly from elsewhere.
        static readonly string Src = Path.GetFullPath(Path.Combine(
            Path.GetDirectoryName(new System.Uri(typeof(WindowJoinTests).Assembly.CodeBase).LocalPath), "../../../../src"));

        static readonly string Code = File.ReadAllText(Path.Combine(Src, "MainWindow.xaml.cs"));

        [Fact]
        public void EveryTokenMainWindowRegistersIsSentBySomeViewModelCommand()
        {
            // Captures the token of each Register<object>(this, "token" call; the count of 40
            // makes a registration the pattern stops matching show up here.
            List<string> tokens = Regex.Matches(Code, @"Register<object>\(this, ""(\w+)""").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            Assert.Equal(40, tokens.Count);
            object recipient = new object();
            HashSet<string> sent = new HashSet<string>();
            foreach (string token in tokens)
                // As MainWindow registers: the message type must be object itself. The closure is kept
                // alive, where MainWindow's handlers live as long as the window.
                Messenger.Default.Register<object>(recipient, token, m => sent.Add(token), keepTargetAlive: true);

            // Constructs each view model and executes every ICommand property with a null
            // parameter; a command that sends a registered token adds it to sent through the
            // handlers above.
            object[] viewModels = { new MainWindowViewModel(), new WPModifyViewModel(), new MappingViewModel(), new Update_FrequenceViewModel(),
                new SendWPTProgressViewModel(), new ExecuteCommandNowViewModel(), new CommonViewModel() };
            foreach (object vm in viewModels)
                foreach (var p in vm.GetType().GetProperties().Where(p => typeof(ICommand).IsAssignableFrom(p.PropertyType)))
                    ((ICommand)p.GetValue(vm)).Execute(null);

            // Messenger.Default is shared, so the kept-alive handlers are removed before other
            // tests send on the same tokens.
            Messenger.Default.Unregister(recipient);
            Assert.Empty(tokens.Except(sent));
        }

        [Fact]
        public void EveryLanguageDictionaryHoldsEveryKeyLookedUp()
        {
            // A langRd["key"] lookup fills group 1 and a UIText_ string literal fills group 2;
            // whichever matched gives the key.
            HashSet<string> keys = new HashSet<string>(Regex.Matches(Code, @"langRd\[""([^""]+)""\]|""(UIText_[^""]+)""").Cast<Match>()
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value));
            // Adds the keys that MainWindow.xaml and each XAML file in Viwes look up as
            // DynamicResource.
            foreach (string xaml in new[] { "MainWindow.xaml" }.Concat(Directory.GetFiles(Path.Combine(Src, "Viwes"), "*.xaml")))
                keys.UnionWith(Regex.Matches(File.ReadAllText(Path.Combine(Src, xaml)), @"\{DynamicResource ([^}]+)\}").Cast<Match>().Select(m => m.Groups[1].Value));
            // Guards against the patterns matching nothing; the first key holds a space, which
            // both patterns allow.
            Assert.Contains("UIText_WPTUpload Error", keys);
            Assert.Contains("UIText_WPModify", keys);

            // The languages LanguageChange offers, each a dictionary that LanguageLoad finds.
            List<string> languages = Regex.Matches(Code, @"LanguageLoad\(""(\w+)""").Cast<Match>().Select(m => m.Groups[1].Value).Distinct().ToList();
            // Distinct keeps first appearances, so this is the order of the LanguageLoad calls in
            // the code.
            Assert.Equal(new[] { "zh", "en", "ru", "ar", "fr", "es", "pt" }, languages);
            foreach (string language in languages)
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(Path.Combine(Src, "Resources/Languages/" + language + ".xaml"));
                // A key counts as defined only if its element has non-blank text; the key is the
                // x:Key attribute, read by the XAML namespace's URI.
                HashSet<string> defined = new HashSet<string>(doc.DocumentElement.ChildNodes.OfType<XmlElement>()
                    .Where(e => e.InnerText.Trim().Length > 0).Select(e => e.GetAttribute("Key", "http://schemas.microsoft.com/winfx/2006/xaml")));
                // Each missing key is prefixed with its language, so a failure says which
                // dictionary lacks it.
                Assert.Empty(keys.Except(defined).Select(k => language + ": " + k));
            }
        }

        /// <summary>
        /// The third argument, when not null, adds a second type whose property names may also be
        /// bound in the view.
        /// </summary>
        [Theory]
        [InlineData("MainWindow.xaml", typeof(MainWindowViewModel), null)]
        [InlineData("Viwes/WPModifyView.xaml", typeof(WPModifyViewModel), typeof(GCS.Models.GCSProtocol.GCSProtocol.gcsprotocol_wp))]
        [InlineData("Viwes/MappingView.xaml", typeof(MappingViewModel), null)]
        [InlineData("Viwes/Update_FrequenceView.xaml", typeof(Update_FrequenceViewModel), null)]
        [InlineData("Viwes/SendWPTProgress.xaml", typeof(SendWPTProgressViewModel), null)]
        [InlineData("Viwes/ExecuteCommandNowView.xaml", typeof(ExecuteCommandNowViewModel), null)]
        [InlineData("Viwes/TestView.xaml", typeof(CommonViewModel.OSDFrame), typeof(CommonViewModel.MENUFrame))]
        public void EveryBindingOfAViewNamesAPropertyOfWhatMainWindowBindsItTo(string xaml, System.Type model, System.Type rows)
        {
            // WPF reports a binding to a missing property nowhere but in the debugger's output.
            HashSet<string> names = new HashSet<string>(model.GetProperties().Concat(rows != null ? rows.GetProperties() : new System.Reflection.PropertyInfo[0]).Select(p => p.Name));
            // Takes the first word after each {Binding, the property the path starts with.
            List<string> bound = Regex.Matches(File.ReadAllText(Path.Combine(Src, xaml)), @"\{Binding (\w+)").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            // A view with no matches would pass the next check vacuously.
            Assert.NotEmpty(bound);
            Assert.Empty(bound.Except(names));
        }
    }
}
