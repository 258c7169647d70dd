/*
 * Runs learning from a command-line argument array and checks what the run leaves in its output
 * folder: resuls.csv with a header and one row, one HTML report under reports with its stylesheet,
 * and a grammar file under grammars. The CSV row ties these together. Columns 0 to 4 name the
 * learner, settings, parameters, set file and set kind, columns 5 to 8 hold the confusion counts,
 * column 14 holds the grammar path and column 15 the report name.
 */
using System.IO;
using System.Linq;
using GCS.GCSBase;
using GCS.General;
using GCS.InputData;
using Xunit;

namespace Tests.A
{
    /// <summary>
    /// Shares the RunFolder collection with the window tests, so these runs never overlap them.
    /// </summary>
    [Collection(RunFolder.Name)]
    public class LearnFromLineTests
    {
        /// <summary>
        /// A -p without a value and a -t without a file are skipped, the run goes on.
        /// </summary>
        [Theory]
        [InlineData("GCS")]
        [InlineData("sGCS")]
        [InlineData("fGCS")]
        public void LearningWritesAReportAGrammarAndACsvRowThatAgree(string algorithm)
        {
            string output = RunFolder.NewTempFolder();
            Assert.True(new LineCommandController().runSimulationFromLine(new[] {
                "-i", AbbadingoFormatDBLoader.TOY, "-o", output, "-a", algorithm,
                "-p", "maxEvolutionarySteps", "3", "-p", "isPerfectlyFitStopConditionAllowed", "false", "-p", "crowdingFactor", "-t" }));

            string[] csv = File.ReadAllLines(Path.Combine(output, "resuls.csv"));
            Assert.Equal(2, csv.Length);
            Assert.StartsWith("Algoritm;", csv[0]);
            string[] row = csv[1].Split(';');
            Assert.Equal(new[] { algorithm, "Default", "maxEvolutionarySteps=3, isPerfectlyFitStopConditionAllowed=false", "toy.txt", "Learning Set" }, row.Take(5));
            int[] counts = row.Skip(5).Take(4).Select(int.Parse).ToArray();
            // Positives sum from columns 5 and 8 and negatives from columns 6 and 7, giving 5 and
            // 14 for the toy set.
            Assert.Equal(5, counts[0] + counts[3]);
            Assert.Equal(14, counts[1] + counts[2]);

            Assert.Equal(new[] { row[15] }, Directory.GetFiles(Path.Combine(output, "reports"), "*.html").Select(Path.GetFileName));
            string report = File.ReadAllText(Path.Combine(output, "reports", row[15]));
            Assert.Contains("Learning set: <b>" + AbbadingoFormatDBLoader.TOY, report);
            Assert.Contains("Max evolutionary steps</td><td>3</td>", report);
            // Splitting on the section tag gives one more piece than there are sections, so 3
            // steps must give exactly 3 iteration sections.
            Assert.Equal(3, report.Split(new[] { "<summary>Iteration" }, System.StringSplitOptions.None).Length - 1);
            // No numbered {n} placeholder may be left unfilled in the report.
            Assert.DoesNotMatch(@"\{\d+\}", report);
            Assert.True(File.Exists(Path.Combine(output, "reports", "css", "report.css")));

            Assert.Equal(Path.Combine(output, "grammars"), Path.GetDirectoryName(row[14]));
            string[] savedRules = File.ReadAllLines(row[14]).Where(line => line.Contains("->")).ToArray();
            // The saved grammar must load back into a learner of the same kind, with the same
            // rules.
            global::GCS.GCS.GCSBase learner = algorithm == "GCS" ? new global::GCS.GCS.GCS(new Settings())
                : algorithm == "sGCS" ? (global::GCS.GCS.GCSBase)new global::GCS.sGCS.sGCS(new Settings()) : new global::GCS.fGCS.FGCS(new Settings());
            new GCSSaveManager(learner).loadFromFile(row[14]);
            Assert.Equal(savedRules.OrderBy(r => r), learner.getGrammar().Rules.Select(r => r.saveToFileString()).OrderBy(r => r));
        }

        /// <summary>
        /// A line that does not open with a flag runs nothing; a -p naming no settings field is
        /// skipped like a -p without a value.
        /// </summary>
        [Fact]
        public void ALineWithoutALeadingFlagRunsNothingAndAnUnknownParameterIsSkipped()
        {
            string output = RunFolder.NewTempFolder();
            Assert.False(new LineCommandController().runSimulationFromLine(new[] { AbbadingoFormatDBLoader.TOY, "-o", output }));
            // A line that opens with a plain file name returns false and writes nothing.
            Assert.Empty(Directory.GetFileSystemEntries(output));

            Assert.True(new LineCommandController().runSimulationFromLine(new[] {
                "-i", AbbadingoFormatDBLoader.TOY, "-o", output, "-p", "maxEvolutionarySteps", "1", "-p", "maxEvolutionStep", "1" }));
            // Column 2 lists only the parameter that named a settings field.
            Assert.Equal("maxEvolutionarySteps=1", File.ReadAllLines(Path.Combine(output, "resuls.csv"))[1].Split(';')[2]);
        }
    }
}
