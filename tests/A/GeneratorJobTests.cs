/*
 * Runs the generator's command line in this process through LineCommandController, with
 * Console.Out redirected to capture what it prints. It checks the grammar and example files
 * written into a new temporary folder per test, reading example files with
 * AbbadingoFormatDBLoader. One test instead runs GCS.exe under mono to check that runs end by
 * themselves and that a timeout ends one. The tests share the process-wide console, so they sit in
 * one xUnit collection, whose tests xUnit does not run in parallel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GCS.General;
using GCS.Generator;
using GCS.InputData;
using Xunit;

namespace Tests.A
{
    /// <summary>
    /// The generator jobs, each run as the command line runs it, on a^n b^n where a grammar
    /// is given: $ -> aB, B -> b | $b.
    /// </summary>
    [Collection(RunFolder.Name)]
    public class GeneratorJobTests
    {
        private const string AnBn = "$*aB#B*b#B*$b";
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test gets its own
        /// folder.
        /// </summary>
        private readonly string dir = RunFolder.NewTempFolder();

        /// <summary>
        /// The console writer is put back in the finally block even when the run throws.
        /// Console.Out is shared by the whole process, so later tests would otherwise write into
        /// this StringWriter.
        /// </summary>
        private string Run(params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                new LineCommandController().runSimulationFromLine(args);
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        private List<TestExample> Set(string file)
        {
            return new AbbadingoFormatDBLoader(Path.Combine(dir, file)).getTestData();
        }

        /// <summary>
        /// Half the length gives n, so an odd length fails the comparison: "aab" gives n = 1, and
        /// "ab" differs from it. The empty word gives n = 0 and is rejected.
        /// </summary>
        private static bool IsAnBn(string word)
        {
            int n = word.Length / 2;
            return n > 0 && word == new string('a', n) + new string('b', n);
        }

        /// <summary>
        /// Lines holding " → " are rules. Each right side must be one lowercase terminal or two
        /// symbols with no lowercase letter, so "b" and "$C" pass while "aB" fails.
        /// </summary>
        private void AssertCnf(string file)
        {
            string[] rules = File.ReadAllLines(Path.Combine(dir, file)).Where(line => line.Contains(" → ")).ToArray();
            Assert.NotEmpty(rules);
            foreach (string right in rules.Select(rule => rule.Split(new[] { " → " }, StringSplitOptions.None)[1]))
                Assert.True(right.Length == 1 && char.IsLower(right[0]) || right.Length == 2 && !right.Any(char.IsLower), right);
        }

        [Fact]
        public void CountsWriteTheGrammarAndItsCnfAndImpossibleCountsWriteNothing()
        {
            Run("-g", "1", "1", "2", "1", "3", "2", dir);
            Assert.Equal(5, File.ReadAllLines(Path.Combine(dir, "grammar.txt")).Count(line => line.Contains(" → ")));
            AssertCnf(LineCommandController.CFG_FILENAME);

            string refused = Path.Combine(dir, "refused");
            // The generator must refuse these counts, print the message and not create the output
            // folder.
            Assert.Contains("Cannot create gramar using those params!", Run("-g", "0", "0", "9", "0", "1", "1", refused));
            Assert.False(Directory.Exists(refused));
        }

        [Fact]
        public void GciWritesTheGrammarAndItsCnf()
        {
            Run("-g", "4", dir);
            Assert.True(File.Exists(Path.Combine(dir, "grammar.txt")));
            AssertCnf(LineCommandController.CFG_FILENAME);
        }

        [Fact]
        public void GivenRulesWriteTheirCnf()
        {
            Run("-gl", AnBn, dir);
            string[] rules = File.ReadAllLines(Path.Combine(dir, LineCommandController.CFG_FILENAME)).Where(line => line.Contains(" → ")).ToArray();
            // The terminal in each two-symbol right side gets a rule of its own, so aB becomes AB
            // with A → a, and $b becomes $C with C → b. Ordinal order puts $ ahead of the capital
            // letters.
            Assert.Equal(new[] { "$ → AB", "A → a", "B → $C", "B → b", "C → b" }, rules.OrderBy(rule => rule, StringComparer.Ordinal));
        }

        [Fact]
        public void MinimalPositiveSetHoldsWordsOfTheLanguage()
        {
            Run("-gl", AnBn, dir, "-gt");
            List<TestExample> set = Set(LineCommandController.POSITIVE_MIN_FILENAME);
            Assert.Contains(set, example => example.Sequence == "ab");
            Assert.All(set, example => Assert.True(example.Positive && IsAnBn(example.Sequence), example.Sequence));
        }

        [Fact]
        public void GenRGenSSetHoldsTheWordsUpToTheLength()
        {
            // The language has no words of odd length, so up to length 6 it holds exactly ab, aabb
            // and aaabbb.
            Run("-gl", AnBn, dir, "-gt", "3", "6");
            List<TestExample> set = Set(LineCommandController.POSITIVE_GENRGENS_FILENAME);
            Assert.Equal(new[] { "aaabbb", "aabb", "ab" }, set.Select(example => example.Sequence).OrderBy(word => word));
            Assert.All(set, example => Assert.True(example.Positive));
        }

        [Fact]
        public void NegativeSetHoldsWordsTheGrammarRejects()
        {
            Run("-gl", AnBn, dir, "-gn", "10", "1", "6");
            List<TestExample> set = Set(LineCommandController.NEGATIVE_FILENAME);
            Assert.Equal(10, set.Select(example => example.Sequence).Distinct().Count());
            Assert.All(set, example => Assert.True(!example.Positive && !IsAnBn(example.Sequence) && example.Sequence.Length <= 6, example.Sequence));
        }

        [Fact]
        public void LevenshteinSetHoldsRejectedWordsAtTheDistanceOfAPositiveWord()
        {
            // -gt is given too, so the minimal positive set that this set is measured against is
            // also written. Each of the six negative words must be at distance exactly 2 from one
            // of those words.
            Run("-gl", AnBn, dir, "-gt", "-gnl", "6", "2");
            List<string> positive = Set(LineCommandController.POSITIVE_MIN_FILENAME).Select(example => example.Sequence).ToList();
            List<TestExample> set = Set(LineCommandController.NEGATIVE_LEVENSTEIN_FILENAME);
            Assert.Equal(6, set.Count);
            Assert.All(set, example => Assert.True(!example.Positive && !IsAnBn(example.Sequence)
                && positive.Any(word => NegativeLevensteinTestSetGenerator.DamerauLevenshteinDistance(example.Sequence, word, 10) == 2), example.Sequence));
        }

        [Fact]
        public void ReportIsSavedAndPrinted()
        {
            string output = Run("-gl", AnBn, dir, "-gt", "-gn", "3", "1", "4", "-gr");
            // The report id follows REPORT_URL_PREFIX in the printed text as digits and
            // underscores. The report saved under that id must equal the printed one, up to
            // trailing whitespace.
            string id = Regex.Match(output, Regex.Escape(LineCommandController.REPORT_URL_PREFIX) + "([0-9_]+)").Groups[1].Value;
            string saved = File.ReadAllText(Path.Combine(LineCommandController.SAVE_DIR, id + LineCommandController.SAVED_GEN_EXT));
            Assert.Equal(saved.TrimEnd(), output.TrimEnd());
            foreach (string part in new[] { "<td>$</td><td>&#8594; aB</td>", "<td>B</td><td>&#8594; $C</td>", (Math.Log(6897, 2)).ToString("E2"), "aabb", ">Negative<" })
                Assert.Contains(part, saved);
            // With -gr, the test expects no minimal positive file in the output folder, even
            // though -gt was given.
            Assert.False(File.Exists(Path.Combine(dir, LineCommandController.POSITIVE_MIN_FILENAME)));
        }

        /// <summary>
        /// GCS.exe run as a process; it must end by itself, with exit code 0.
        /// </summary>
        private static string Mono(string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "GCS.exe " + arguments);
            info.WorkingDirectory = RunFolder.Path;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process process = Process.Start(info))
            {
                // Standard output is read while waiting rather than after, so a child that fills
                // the pipe cannot block before exiting. On the 20-second timeout the process is
                // killed before the asserts, so it does not outlive the test.
                System.Threading.Tasks.Task<string> output = process.StandardOutput.ReadToEndAsync();
                bool ended = process.WaitForExit(20000);
                if (!ended)
                    process.Kill();
                Assert.True(ended, arguments);
                Assert.Equal(0, process.ExitCode);
                return output.Result;
            }
        }

        [Fact]
        public void TheRunEndsByItselfAndATimeoutEndsIt()
        {
            // Mono could wait at exit after the generator's task had ended.
            for (int run = 0; run < 15; run++)
                Mono("-gl \"" + AnBn + "\" \"" + dir + "\" -gt -gn 5 1 6");
            // Only five words of length 1 or 2 are outside the language, so the negative set never fills.
            Assert.Equal("timeout", Mono("-gl \"" + AnBn + "\" \"" + dir + "\" -gn 100 1 2 -tout 1").Trim());
        }
    }
}
