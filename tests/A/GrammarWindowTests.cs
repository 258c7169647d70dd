/*
 * Drives the grammar window through its named controls. Each test opens a subclassed window whose
 * file dialogs return queued file names, presses buttons, and reads back labels, text boxes, the
 * rule list, the progress bar and the ROC picture. Open writes a settings file into the test's own
 * temp folder, selects the learner in the algorithm box and loads those settings through the
 * settings button, so every test starts from a known step count. Press queues the dialog answers,
 * clicks, and pumps window messages until the set-loading button is enabled again. The tests share
 * the RunFolder collection, so xUnit runs them one after another.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GCS.GCSBase;
using GCS.InputData;
using GCS.UI;
using Xunit;

namespace Tests.A
{
    /// <summary>
    /// The window's jobs through its own controls. File dialogs answer with the names a test queues
    /// (null: the user cancels).
    /// </summary>
    [Collection(RunFolder.Name)]
    public class GrammarWindowTests
    {
        private class Window : GrammarWindow
        {
            /// <summary>
            /// Holds one entry for each dialog the next press opens, in order. Dequeue throws if a
            /// press opens more dialogs than were queued, and that fails the test.
            /// </summary>
            public readonly Queue<string> Answers = new Queue<string>();

            protected override DialogResult showDialog(FileDialog dialog)
            {
                // A null answer empties the file name and reports Cancel, as when a user closes
                // the dialog.
                string file = Answers.Dequeue();
                dialog.FileName = file ?? "";
                return file == null ? DialogResult.Cancel : DialogResult.OK;
            }

            public T Get<T>(string name) where T : Control
            {
                // The string indexer looks only among the form's direct children by Name, so only
                // controls placed straight on the form are reachable this way.
                return (T)Controls[name];
            }

            public void AssertRulesShown()
            {
                // The controller sits in a private field of GrammarWindow, so reflection reads it.
                // The list box must show the learner's rules as strings, in the same order.
                var controller = (GCS.UI.Controllers.GCSController)typeof(GrammarWindow)
                    .GetField("gcsController", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(this);
                Assert.Equal(controller.getGCS().getGrammar().Rules.Select(r => r.ToString()), Get<ListBox>("lstRules").Items.Cast<string>());
            }

            public void Press(string name, params string[] answers)
            {
                // Answers go into the queue before the click, because the click is what opens the
                // dialogs.
                foreach (string answer in answers)
                    Answers.Enqueue(answer);
                // Checking Enabled first makes a press on a disabled button fail with the button's
                // name as the message.
                Assert.True(Get<Button>(name).Enabled, name);
                Get<Button>(name).PerformClick();
                // Pumps messages until btnLoadSet is enabled again, which is taken as the sign
                // that the pressed job has finished. The extra DoEvents then handles what was
                // posted at its end.
                while (!Get<Button>("btnLoadSet").Enabled)
                    Application.DoEvents();
                Application.DoEvents();
            }
        }

        /// <summary>
        /// xUnit makes a new instance for each test, so each test writes its files into a folder of
        /// its own.
        /// </summary>
        private readonly string folder = RunFolder.NewTempFolder();

        private Window Open(string algorithm, int steps)
        {
            string settings = Path.Combine(folder, "settings.xml");
            // The step count sets how long learning runs, with the perfect-fit stop turned off.
            // The learn test expects the progress bar to end at exactly this count.
            new Settings { maxEvolutionarySteps = steps, isPerfectlyFitStopConditionAllowed = false }.saveToXml(settings);
            Window window = new Window();
            window.Show();
            window.Get<ComboBox>("cmbAlgorithm").SelectedItem = algorithm;
            // Loading the settings goes through the dialog too, answered with the file just
            // written.
            window.Press("btnLoadSettings", settings);
            return window;
        }

        private string Write(string name, params string[] lines)
        {
            string file = Path.Combine(folder, name);
            File.WriteAllLines(file, lines);
            return file;
        }

        [Theory]
        [InlineData("GCS", "GCS.GCS.GCS_")]
        public void LearnShowsProgressResultsRulesAndTheReportOfTheChosenLearner(string algorithm, string reportName)
        {
            using (Window window = Open(algorithm, 3))
            {
                Assert.False(window.Get<Button>("btnLearn").Enabled);
                // The toy set holds 5 positive and 14 negative examples, and the sums of the
                // result counts below must match them.
                window.Press("btnLoadSet", Path.GetFullPath(AbbadingoFormatDBLoader.TOY));
                window.Press("btnLearn");

                ProgressBar progress = window.Get<ProgressBar>("prgLearning");
                Assert.Equal(3, progress.Maximum);
                Assert.Equal(3, progress.Value);
                // Keeps only lines with ": " and splits them. For example, "TruePositive: 4" gives
                // the key "TruePositive" and the value "4".
                Dictionary<string, string> results = window.Get<TextBox>("txtResults").Lines.Where(l => l.Contains(": "))
                    .ToDictionary(l => l.Split(':')[0], l => l.Split(' ')[1]);
                Assert.Equal(5, int.Parse(results["TruePositive"]) + int.Parse(results["FalseNegative"]));
                Assert.Equal(14, int.Parse(results["TrueNegative"]) + int.Parse(results["FalsePositive"]));
                window.AssertRulesShown();
                string report = window.Get<TextBox>("txtReport").Text;
                // The report path shown in the text box must name a file that starts with the
                // learner's report prefix and holds the settings' step count.
                Assert.StartsWith(reportName, Path.GetFileName(report));
                Assert.Contains("Max evolutionary steps</td><td>3</td>", File.ReadAllText(report));
            }
        }

        [Fact]
        public void TheLoadersFillTheLearningSetAndACancelledDialogLoadsNothing()
        {
            using (Window window = Open("GCS", 1))
            {
                // A cancelled dialog loads no set, so Learn stays disabled.
                window.Press("btnLoadSet", new string[] { null });
                Assert.False(window.Get<Button>("btnLearn").Enabled);

                // A GenRGenS file has a count line, then one example per line with its symbols
                // split by spaces.
                window.Press("btnLoadGenRGenS", Write("genrgens.txt", "3", "a b", "a a b b", "a a a b b b"));
                Assert.EndsWith("genrgens.txt: 3 examples", window.Get<Label>("lblStatus").Text);
                window.Press("btnLearn");
                // A set with other letters is learned on a grammar of its own letters.
                window.Press("btnLoadAmyloid");
                // The Amyloid loader opens no dialog, so no answer is queued.
                Assert.Equal("Amyloid Database: 36 examples", window.Get<Label>("lblStatus").Text);
                window.Press("btnLearn");
                Assert.Equal("Learning ended", window.Get<Label>("lblStatus").Text);
                Assert.True(File.Exists(window.Get<TextBox>("txtReport").Text), window.Get<TextBox>("txtReport").Text);
                window.AssertRulesShown();
            }
        }

        [Fact]
        public void SavedSettingsAreTheLoadedOnes()
        {
            using (Window window = Open("GCS", 7))
            {
                string saved = Path.Combine(folder, "saved.xml");
                // Saving writes the settings that Open loaded, here 7 steps.
                window.Press("btnSaveSettings", saved);
                Assert.Equal(7, Settings.loadFromXml(saved).maxEvolutionarySteps);
            }
        }

        [Fact]
        public void ALoadedGrammarTestsExamplesAndSavesBack()
        {
            string[] rules = { "$->AB", "$->AC", "C->$B", "A->a", "B->b" };
            // The grammar file lists its symbols one per line, then its rules.
            string grammar = Write("anbn.gcs", new[] { "$", "A", "B", "C", "a", "b" }.Concat(rules).ToArray());
            using (Window window = Open("GCS", 1))
            {
                window.Press("btnLoadGrammar", grammar);
                // The list box order may differ from the file's, so both sides are sorted.
                Assert.Equal(rules.OrderBy(r => r), window.Get<ListBox>("lstRules").Items.Cast<string>().OrderBy(r => r));

                // aaabbb fits a^n b^n through $->AC and C->$B applied twice, then $->AB. aabbb and
                // abab do not fit.
                foreach (var example in new Dictionary<string, string> { { "aaabbb", "accepted" }, { "aabbb", "rejected" }, { "abab", "rejected" } })
                {
                    window.Get<TextBox>("txtExample").Text = example.Key;
                    window.Press("btnTest");
                    Assert.Equal(example.Value, window.Get<Label>("lblTestResult").Text);
                }

                string saved = Path.Combine(folder, "saved.gcs");
                window.Press("btnSaveGrammar", saved);
                // Only lines holding -> are rules, so the saved file's symbol lines are left out
                // of the comparison.
                Assert.Equal(rules.OrderBy(r => r), File.ReadAllLines(saved).Where(l => l.Contains("->")).OrderBy(r => r));
            }
        }

        /// <summary>
        /// A loaded grammar is learned on; its parse trees are saved.
        /// </summary>
        [Fact]
        public void SaveParseTreesWritesATreeForEachParsedPositiveExample()
        {
            string grammar = Write("anbn.gcs", "$", "A", "B", "C", "a", "b", "$->AB", "$->AC", "C->$B", "A->a", "B->b");
            using (Window window = Open("GCS", 1))
            {
                Assert.False(window.Get<Button>("btnSaveTrees").Enabled);
                window.Press("btnLoadGrammar", grammar);
                window.Press("btnLoadSet", Path.GetFullPath(AbbadingoFormatDBLoader.TOY));
                window.Press("btnLearn");
                // Trees go to a folder relative to the working directory, which runs share. The
                // new file is found by listing the folder before and after, and it is deleted once
                // read.
                string[] before = Directory.GetFiles("../../trees", "*.txt");
                window.Press("btnSaveTrees");
                string tree = Directory.GetFiles("../../trees", "*.txt").Except(before).Single();
                string[] lines = File.ReadAllLines(tree);
                File.Delete(tree);
                // There is one line per parsed positive, a^n b^n for n from 1 to 5, and each line
                // also holds a tree opening at $.
                Assert.Equal(Enumerable.Range(1, 5).Select(n => new string('a', n) + new string('b', n)).OrderBy(w => w),
                    lines.Select(l => l.Split(' ')[0]).OrderBy(w => w));
                Assert.All(lines, l => Assert.Contains(" $(", l));
            }
        }

        [Fact]
        public void TheRocTestSweepsTheThresholdOfSgcs()
        {
            // A small set in the Abbadingo layout: a header line, then the label, length and
            // symbols of each example.
            string set = Write("small.txt", "2 2", "1 2 a b", "0 2 b a");
            using (Window window = Open("sGCS", 1))
            {
                window.Press("btnLoadSet", set);
                window.Press("btnLearn");
                window.Press("btnROC");

                Assert.StartsWith("ROC test: best threshold P=", window.Get<Label>("lblStatus").Text);
                window.AssertRulesShown();
                PictureBox curve = window.Get<PictureBox>("picROC");
                // The curve's picture box must be more than half as wide as its image and must fit
                // inside the window's client area.
                Assert.True(curve.Width * 2 > curve.Image.Width && curve.Right <= window.ClientSize.Width, curve.Bounds.ToString());
                string points = Path.Combine(Path.GetDirectoryName(typeof(GrammarWindow).Assembly.Location), "ROCPoints.txt");
                // ROCPoints.txt, beside the program's assembly, must hold 100 or 101 threshold
                // points starting with P=.
                Assert.InRange(File.ReadAllLines(points).Count(l => l.StartsWith("P=")), 100, 101);
            }
        }
    }
}
