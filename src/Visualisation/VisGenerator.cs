/*
 * Builds HTML reports by filling text templates read from disk with markup and JSON derived from
 * learning results and grammar generator data. The constructor reads every template once into a
 * cache keyed by HtmlParts. Each builder method then substitutes numbered placeholders through
 * format and returns a string, and larger sections are built by joining the strings of smaller
 * ones. saveViz drives the learning report: getResultsAsString fills the main template with
 * results, examples, grammar, per-iteration evolution, charts, graph, an optional ROC tab and
 * parameters, and the text is written to a new file. getGenerationReport drives a separate report
 * built from two GeneratorCFG grammars and their test sets. Rule font sizes and colours come from
 * LinearFunction scales computed over each rule list before rendering.
 */
using GCS.fGCS;
using static GCS.Generator.RedevLanguageGrammarGenerator;
using GCS.GCSBase;
using GCS.GCSBase.Helpers;
using GCS.InputData;
using GCS.ROC;
using GCS.sGCS;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Web.Script.Serialization;

namespace GCS.Visualisation
{
    /// <summary>
    /// Holds the template cache; an instance can only be created where the relative template path
    /// resolves, because construction reads every file.
    /// </summary>
    public class VisGenerator
    {
        /// <summary>
        /// Bounds of the font size range that rule fitness is mapped onto by getPixelsPerFitness;
        /// the fittest rule in a list gets MAX_FONT_SIZE and the least fit gets MIN_FONT_SIZE.
        /// </summary>
        public const double MAX_FONT_SIZE = 18.0;
        public const double MIN_FONT_SIZE = 12.0;

        /// <summary>
        /// Template text for every HtmlParts value. It is filled in the constructor and only read
        /// afterwards, including by RuleParam through the generator it is given.
        /// </summary>
        private Dictionary<HtmlParts, string> parts;

        /// <summary>
        /// Each value names one template file chosen in loadHtml. A new value needs its own case
        /// there, because the constructor loads every value and reading the bare directory path
        /// throws.
        /// </summary>
        public enum HtmlParts : int
        {
            TEMPLATE = 0,
            RESULTS = 1,
            EXAMPLES = 2,
            EXAMPLE = 3,
            GRAMMAR = 4,
            SIMPLE_RULE = 5,
            EVOLUTION_CONTAINER = 6,
            EVOLUTION_ITERATION = 7,
            ITERATION_RULE = 8,
            COVERING = 9,
            SOURCE = 10,
            TARGET = 11,
            MUTATION = 12,
            CROSSOVER = 13,
            INVERSION = 14,
            COLOURED_SYMBOL = 15,
            RESULTS_CHART = 16,
            GANTT = 17,
            GRAMMAR_GRAPH = 18,
            ROC = 19,
            ROC_TABLE = 20,
            ROC_TABLE_EXAMPLE = 21,
            CROWDING = 22,
            DELOCK = 23,
            BADRULE = 24,
            PARAMETERS_MAIN = 25,
            PARAMETERS_TITLE = 26,
            PARAMETERS_SINGLE = 27,
            GENERATOR_TEMPLATE = 28,
            GENERATOR_SYMBOL = 29,
            GENERATOR_RULE = 30,
            GENERATOR_GRAPH = 31,
            GENERATOR_TESTSET_SELECTOR = 32,
            GENERATOR_TESTEXAMPLE = 33,
            GENERATOR_TESTSET_CONTAINER = 34
        };

        /// <summary>
        /// Loads all templates eagerly, so a missing or unreadable file makes construction throw
        /// instead of failing later while a report is being built.
        /// </summary>
        public VisGenerator()
        {
            parts = new Dictionary<HtmlParts, string>();
            foreach (HtmlParts p in Enum.GetValues(typeof(HtmlParts)))
            {
                parts.Add(p, loadHtml(p));
            }
        }

        /// <summary>
        /// Resolves the file name for one part and returns the file's full text. The path is
        /// relative to the process working directory, so launching from a different folder reads
        /// different files or none.
        /// </summary>
        public string loadHtml(HtmlParts parts)
        {
            string url = "../../Reports/templates/";
            switch (parts)
            {
                case HtmlParts.TEMPLATE:
                    url += "template.html";
                    break;
                case HtmlParts.RESULTS:
                    url += "results.html";
                    break;
                case HtmlParts.EXAMPLES:
                    url += "examples.html";
                    break;
                case HtmlParts.EXAMPLE:
                    url += "example.html";
                    break;
                case HtmlParts.GRAMMAR:
                    url += "grammar.html";
                    break;
                case HtmlParts.SIMPLE_RULE:
                    url += "simple_rule.html";
                    break;
                case HtmlParts.EVOLUTION_CONTAINER:
                    url += "evolution_container.html";
                    break;
                case HtmlParts.EVOLUTION_ITERATION:
                    url += "evolution_iteration.html";
                    break;
                case HtmlParts.ITERATION_RULE:
                    url += "iteration_rule.html";
                    break;
                case HtmlParts.COVERING:
                    url += "covering.html";
                    break;
                case HtmlParts.SOURCE:
                    url += "source.html";
                    break;
                case HtmlParts.TARGET:
                    url += "target.html";
                    break;
                case HtmlParts.MUTATION:
                    url += "mutation.html";
                    break;
                case HtmlParts.CROSSOVER:
                    url += "crossover.html";
                    break;
                case HtmlParts.INVERSION:
                    url += "inversion.html";
                    break;
                case HtmlParts.COLOURED_SYMBOL:
                    url += "coloured_symbol.html";
                    break;
                case HtmlParts.RESULTS_CHART:
                    url += "results_chart.html";
                    break;
                case HtmlParts.GANTT:
                    url += "gantt.html";
                    break;
                case HtmlParts.GRAMMAR_GRAPH:
                    url += "grammar_graph.html";
                    break;
                case HtmlParts.ROC:
                    url += "roc.html";
                    break;
                case HtmlParts.ROC_TABLE:
                    url += "roc_table.html";
                    break;
                case HtmlParts.ROC_TABLE_EXAMPLE:
                    url += "roc_table_example.html";
                    break;
                case HtmlParts.DELOCK:
                    url += "delock.html";
                    break;
                case HtmlParts.BADRULE:
                    url += "badrule.html";
                    break;
                case HtmlParts.CROWDING:
                    url += "crowding.html";
                    break;
                case HtmlParts.PARAMETERS_MAIN:
                    url += "parameters_main.html";
                    break;
                case HtmlParts.PARAMETERS_TITLE:
                    url += "parameters_title.html";
                    break;
                case HtmlParts.PARAMETERS_SINGLE:
                    url += "parameters_single.html";
                    break;
                case HtmlParts.GENERATOR_TEMPLATE:
                    url += "generator_template.html";
                    break;
                case HtmlParts.GENERATOR_SYMBOL:
                    url += "generator_symbol.html";
                    break;
                case HtmlParts.GENERATOR_RULE:
                    url += "generator_rule.html";
                    break;
                case HtmlParts.GENERATOR_GRAPH:
                    url += "generator_graph.html";
                    break;
                case HtmlParts.GENERATOR_TESTSET_SELECTOR:
                    url += "generator_testset_selector.html";
                    break;
                case HtmlParts.GENERATOR_TESTSET_CONTAINER:
                    url += "generator_testset_container.html";
                    break;
                case HtmlParts.GENERATOR_TESTEXAMPLE:
                    url += "generator_testexample.html";
                    break;
            }
            // Reads the whole file in one call; a missing file raises the IO exception straight to
            // the caller, and through it to the constructor.
            return File.ReadAllText(url);
        }

        /// <summary>
        /// Substitutes positional placeholders by plain text replacement: pars[0] replaces every
        /// {0}, pars[1] every {1}, and so on. The closing brace is part of the search text, so {1}
        /// never matches inside {10}. Placeholders with no matching argument stay in the output,
        /// and extra arguments are ignored. Replacement runs in index order, so text inserted for
        /// an earlier index is searched again for later placeholders.
        /// </summary>
        public string format(string toFormat, params string[] pars)
        {
            string res = toFormat;

            for (int i = 0; i < pars.Length; i++)
            {
                res = res.Replace("{" + i + "}", pars[i]);
            }

            return res;
        }

        /// <summary>
        /// Writes the full learning report to a new file under the reports folder and returns its
        /// relative path. The time shown in the page comes from the local clock at call time. The
        /// file name joins the algorithm type's full name with the component from
        /// FileUtils.getDateRandFileComponent.
        /// </summary>
        public string saveViz(Type algUsed, Result obtainedResults, ROCCurve roc)
        {
            string now = DateTime.Now.ToString("yyyy-MM-dd_HHmmss");
            string saveText = "../../Reports/" + algUsed + "_" + FileUtils.getDateRandFileComponent() + ".html";

            // File.CreateText overwrites any existing file with the same name; the using block
            // closes the writer when it exits.
            using (StreamWriter sw = File.CreateText(saveText))
            {
                sw.WriteLine(getResultsAsString(algUsed, now, obtainedResults, roc));

                sw.Close();
            }

            return saveText;
        } 

        /// <summary>
        /// Builds a report with no ROC data: passing null leaves out the ROC tab and gives the
        /// active markers to the default tab.
        /// </summary>
        public string saveViz(Type algUsed, Result obtainedResults)
        {
            return saveViz(algUsed, obtainedResults, null);
        }

        /// <summary>
        /// Builds the grammar generator report and returns it as a string; nothing is written to
        /// disk here.
        /// </summary>
        public string getGenerationReport(GeneratorCFG cfg, GeneratorCFG cnf, double omphalos, List<GeneratorTestData> testSets, string reportUrl)
        {
            return getReportAsResult(cfg, cnf, omphalos, testSets, reportUrl);
        }

        /// <summary>
        /// Builds the fitness-to-font-size scale for a rule list: f(x) = k*(x - min) +
        /// MIN_FONT_SIZE, with k = (MAX - MIN)/(max - min). For fitness values from 0.2 to 0.8, k =
        /// 6/0.6 = 10, so fitness 0.5 maps to 10*0.3 + 12 = 15. When all fitness values are equal,
        /// k is 0 and every rule gets MIN_FONT_SIZE.
        /// </summary>
        private LinearFunction getPixelsPerFitness(List<ReportRule> rules)
        {
            // Starts from the opposite extremes so that the first rule sets both bounds.
            double min = Double.MaxValue;
            double max = Double.MinValue;

            foreach (ReportRule rr in rules)
            {
                if (rr.Fitness > max)
                    max = rr.Fitness;
                if (rr.Fitness < min)
                    min = rr.Fitness;
            }

            double k = max == min ? 0 : (MAX_FONT_SIZE - MIN_FONT_SIZE) / (max - min);

            return new LinearFunction(k, min, MIN_FONT_SIZE);
        }

        /// <summary>
        /// Builds the age-to-green scale. Because k = 15/(min - max) is negative, the youngest age
        /// maps to 15 and the oldest to 0. For ages 2 to 8, k = -2.5, so age 5 gives -2.5*3 + 15 =
        /// 7.5, which getRuleColor truncates to 7. Equal ages give k = 0 and a constant 15.
        /// </summary>
        private LinearFunction getGreenLevelPerAge(List<ReportRule> rules)
        {
            double min = Double.MaxValue;
            double max = Double.MinValue;

            foreach (ReportRule rr in rules)
            {
                if (rr.CurrentAge > max)
                    max = rr.CurrentAge;
                if (rr.CurrentAge < min)
                    min = rr.CurrentAge;
            }

            double k = max == min ? 0 : 15.0 / (min - max);

            return new LinearFunction(k, min, 15);
        }

        /// <summary>
        /// Fills the main template's fifteen slots in a fixed order, with {0} and {1} both taking
        /// the algorithm's short name. The ROC-related slots work as a switch. With a curve, the
        /// ROC tab and its content are emitted and the two default-tab markers are empty. Without
        /// one, the tab parts are empty and the default tab gets the active markers.
        /// </summary>
        public string getResultsAsString(Type algUsed, string nowTime, Result obtainedResults, ROCCurve roc)
        {
            return format(parts[HtmlParts.TEMPLATE], new string[]{algUsed.Name, algUsed.Name, nowTime,
                                                                        getResults(obtainedResults), getExamples(obtainedResults, algUsed), getGrammar(obtainedResults), getEvolutionContainer(obtainedResults, algUsed),
                                                                        getResultChart(obtainedResults), getGanttJS(obtainedResults), getGrammarGraph(obtainedResults), getSpecificAdditionalTabContent(roc),
                                                                        getSpecificAddditionalTabs(roc), insertIntoDefaultTabWhenNoAdditional(roc), insertIntoTabContentWhenNoAdditional(roc),
                                                                        getParametersTab(obtainedResults, algUsed)
                                                                        });
        }

        /// <summary>
        /// Renders rule lifetimes as a plain HTML table, with one column per iteration and one row
        /// per rule seen in any iteration. A cell is green wherever that iteration's Rules list
        /// contains the rule. Cells are built by repeated string concatenation.
        /// </summary>
        public string getGantt(Result obtainedResult)
        {
            string gantt = "<div id=\"ganttContainer\"><table border=\"1\"><tr><th>Rule</th>";
            for (int i = 0; i < obtainedResult.Iterations.Count; i++)
            {
                gantt += "<th>It." + (i + 1) + "</th>";
            }

            gantt += "</tr>";
            foreach (ReportRule rr in obtainedResult.getRulesFromAllIterations())
            {
                gantt += "<tr><td>" + rr.Rule.ToString() + "</td>";
                for (int i = 0; i < obtainedResult.Iterations.Count; i++)
                {
                    // Only Rules counts as presence. A rule that is in an iteration's Added or
                    // Removed list but not in its Rules list leaves the cell empty.
                    if (obtainedResult.Iterations[i].Rules.Contains(rr))
                    {
                        gantt += "<td bgcolor=\"green\"/>";
                    }
                    else
                    {
                        gantt += "<td/>";
                    }
                }
                gantt += "</tr>";
            }

            gantt += "</table></div>";

            return gantt;
        }

        /// <summary>
        /// Reports the metrics of the last iteration only. Ratios are rounded to two decimals and
        /// the four confusion counts are written as integers. F1 is shown as # when it is NaN.
        /// </summary>
        public string getResults(Result obtainedResults)
        {
            return format(parts[HtmlParts.RESULTS], new string[] {Math.Round(obtainedResults.getLastIteration().Results.fitness, 2).ToString(),
                                                                        Math.Round(obtainedResults.getLastIteration().Results.sensitivity, 2).ToString(),
                                                                        Math.Round(obtainedResults.getLastIteration().Results.specificity, 2).ToString(),
                                                                        obtainedResults.getLastIteration().Results.truePositive.ToString(),
                                                                        obtainedResults.getLastIteration().Results.trueNegative.ToString(),
                                                                        obtainedResults.getLastIteration().Results.falsePositive.ToString(),
                                                                        obtainedResults.getLastIteration().Results.falseNegative.ToString(),
                                                                        double.IsNaN(obtainedResults.getLastIteration().Results.f1)? "#" : Math.Round(obtainedResults.getLastIteration().Results.f1, 2).ToString(),
                                                                        Math.Round(obtainedResults.getLastIteration().Results.precision, 2).ToString()
            });
        }

        /// <summary>
        /// Renders one badge per test example of the last iteration, in the dictionary's
        /// enumeration order, and wraps them in the examples template.
        /// </summary>
        public string getExamples(Result obtainedResults, Type algUsed)
        {
            string examples = "";
            foreach (TestExample te in obtainedResults.getLastIteration().ResultsMap.Keys)
            {
                examples += getExample(te, obtainedResults.getLastIteration().ResultsMap, algUsed);
            }

            return format(parts[HtmlParts.EXAMPLES], new string[] { examples });
        }

        /// <summary>
        /// Builds a three-digit CSS colour #0G0 whose green digit is the scale value truncated to
        /// int and written in hex: 7.5 gives #070 and 15 gives #0F0. Scales from
        /// getGreenLevelPerAge keep the value between 0 and 15 for ages inside the list they were
        /// built from, so the digit stays single. The zero function gives #000.
        /// </summary>
        public string getRuleColor(LinearFunction glpa, ReportRule rr)
        {
            return "#0" + String.Format("{0:X}", (int) glpa.getValue(rr.CurrentAge)) + "0";
        }

        /// <summary>
        /// Font size as a whole number truncated toward zero, so 15.9 becomes 15.
        /// </summary>
        public string getRuleSize(LinearFunction ppf, ReportRule rr)
        {
            return ((int)ppf.getValue(rr.Fitness)).ToString();
        }

        /// <summary>
        /// Lists the final grammar: the last iteration's Added and Rules lists are merged and
        /// ordered by descending fitness, and Removed rules are left out. Both scales are computed
        /// from this merged list, so size and colour are relative to the rules shown together.
        /// </summary>
        public string getGrammar(Result obtainedResults)
        {
            string res = "";
            List<ReportRule> allRules = new List<ReportRule>();
            allRules.AddRange(obtainedResults.getLastIteration().Added);
            allRules.AddRange(obtainedResults.getLastIteration().Rules);
            allRules.Sort(compareRulesFitness);

            LinearFunction ppf = getPixelsPerFitness(allRules);
            LinearFunction glpa = getGreenLevelPerAge(allRules);

            foreach (ReportRule rr in allRules)
            {
                // &#8594; renders as an arrow, and &#013; is a line break inside the tooltip text.
                string description = rr.Rule.Left + " &#8594; " + rr.Rule.Right1 + rr.Rule.Right2 + "&#013;";
                // Separator between the rule and its description lines in the tooltip; each
                // description then starts on its own line.
                description += "------";
                for (int i = 0; i < rr.Descriptions.Count; i++)
                {
                    description += "&#013;";
                    description += rr.Descriptions[i];
                }

                // Slot order is colour, font size, tooltip text, then the visible rule text.
                res += format(parts[HtmlParts.SIMPLE_RULE], new string[]
                                {getRuleColor(glpa,rr), getRuleSize(ppf, rr), description, rr.Rule.Left + " &#8594; " + rr.Rule.Right1 + rr.Rule.Right2});
            }

            return format(parts[HtmlParts.GRAMMAR], new string[] { res });
        }

        /// <summary>
        /// Joins every iteration's section in list order. It passes the zero-based index, which
        /// getIteration turns into a one-based label.
        /// </summary>
        public string getEvolutionContainer(Result obtainedResults, Type algUsed)
        {
            string iterations = "";
            for (int i = 0; i < obtainedResults.Iterations.Count; i++)
            {
                iterations += getIteration(obtainedResults.Iterations[i], i, algUsed);
            }

            return format(parts[HtmlParts.EVOLUTION_CONTAINER], new string[] { iterations });
        }

        /// <summary>
        /// Descending fitness comparer for List.Sort: comparing y to x puts 0.9 before 0.4. Ties
        /// return 0, and List.Sort is not stable, so rules with equal fitness may come out in any
        /// order.
        /// </summary>
        public int compareRulesFitness(ReportRule x, ReportRule y)
        {
            return y.Fitness.CompareTo(x.Fitness);
        }

        /// <summary>
        /// Renders one iteration as three groups (added, kept and removed) plus the example
        /// results. It sorts the iteration's own Added, Rules and Removed lists in place, so the
        /// Result passed in is reordered by the call.
        /// </summary>
        public string getIteration(Iteration it, int no, Type algUsed)
        {
            string added = "";
            string rules = "";
            string removed = "";

            // Gathered before sorting, but only its minimum and maximum are read, so its order
            // does not matter.
            List<ReportRule> allRules = new List<ReportRule>();
            allRules.AddRange(it.Added);
            allRules.AddRange(it.Rules);
            allRules.AddRange(it.Removed);

            it.Added.Sort(compareRulesFitness);
            it.Rules.Sort(compareRulesFitness);
            it.Removed.Sort(compareRulesFitness);

            // The age scale leaves out Added rules, so newly added rules do not stretch the green
            // range of the others.
            List<ReportRule> trueRules = new List<ReportRule>();
            trueRules.AddRange(it.Rules);
            trueRules.AddRange(it.Removed);

            // A single size scale over all three groups keeps font sizes comparable across the
            // whole iteration.
            LinearFunction ppf = getPixelsPerFitness(allRules);
            LinearFunction glpa = getGreenLevelPerAge(trueRules);
            
            // Added rules are not coloured by age. The zero function keeps getRuleColor well
            // defined, and its result is then replaced with a fixed blue.
            LinearFunction allZero = new LinearFunction();
            foreach (ReportRule rr in it.Added)
            {
                RuleParam rp = new RuleParam(this, rr, ppf, allZero);
                // Replaces the #000 that allZero produced.
                rp.color = "#00D";
                added += rp.generateString(this);
            }

            foreach (ReportRule rr in it.Rules)
            {
                RuleParam rp = new RuleParam(this, rr, ppf, glpa);
                rules += rp.generateString(this);
            }

            foreach (ReportRule rr in it.Removed)
            {
                RuleParam rp = new RuleParam(this, rr, ppf, glpa);
                removed += rp.generateString(this);
            }

            // Per-iteration example badges, built by the same getExample as the final examples
            // tab.
            string exampleList = "";
            foreach (TestExample te in it.ResultsMap.Keys)
            {
                exampleList += getExample(te, it.ResultsMap, algUsed);
            }

            // Slot order is the one-based iteration number, then added, kept, removed and
            // examples.
            return format(parts[HtmlParts.EVOLUTION_ITERATION], new string[] {
                                                                                (no + 1).ToString(),
                                                                                added,
                                                                                rules,
                                                                                removed,
                                                                                exampleList
            });
        }

        /// <summary>
        /// Marks an example as success when its expected label equals the parsed result stored in
        /// resultsMap, and as danger otherwise; the glyph shows only the expected label. For sGCS
        /// the stored MParam is appended as P=, for FGCS as M=, and other algorithm types get no
        /// suffix. The example must be a key of resultsMap, or the lookup throws
        /// KeyNotFoundException.
        /// </summary>
        public string getExample(TestExample te, Dictionary<TestExample, SingleExampleEvaluation> resultsMap, Type algUsed)
        {
            string m = "";
            if (algUsed.Equals(typeof(sGCS.sGCS)))
                m = "<br><b><small>P=" + resultsMap[te].MParam.ToString() + "</small></b>";
            if (algUsed.Equals(typeof(FGCS)))
                m = "<br><b><small>M=" + resultsMap[te].MParam.ToString() + "</small></b>";
            return format(parts[HtmlParts.EXAMPLE], new string[] { ((te.Positive == resultsMap[te].MParsed && te.Positive == resultsMap[te].MParsed) ? "success" : "danger"),
                                                                    te.Sequence + m, te.Positive ? "glyphicon glyphicon-ok" : "glyphicon glyphicon-remove"
            });
        }

        /// <summary>
        /// One point of the results chart. The serializer turns each public field into a JSON
        /// property with the same name, so renaming a field changes the data the chart receives.
        /// </summary>
        public class ResultsChartResult
        {
            public string iteration;
            public double fitness;
            public double sensitivity;
            public double specificity;

            public ResultsChartResult()
            {
            }
        }

        /// <summary>
        /// Collects fitness, sensitivity and specificity for each iteration into a JSON array.
        /// Iterations are labelled from 0 here, unlike the one-based labels in the evolution tab.
        /// </summary>
        public string getResultChart(Result obtainedResults)
        {
            List<ResultsChartResult> resultPoints = new List<ResultsChartResult>();
            for (int i = 0; i < obtainedResults.Iterations.Count; i++)
            {
                ResultsChartResult rr = new ResultsChartResult();
                rr.iteration = (i).ToString();
                rr.fitness = obtainedResults.Iterations[i].Results.fitness;
                rr.sensitivity = obtainedResults.Iterations[i].Results.sensitivity;
                rr.specificity = obtainedResults.Iterations[i].Results.specificity;

                resultPoints.Add(rr);
            }

            string serialized = new JavaScriptSerializer().Serialize(resultPoints);

            return format(parts[HtmlParts.RESULTS_CHART], new string[] { serialized });
        }

        /// <summary>
        /// These classes, through GanttSegment, only give the Gantt JSON its shape; their field
        /// names become the property names.
        /// </summary>
        public class GanttData
        {
            /// <summary>
            /// One entry per rule row.
            /// </summary>
            public List<GanttSingleRule> dataProvider;

            public GanttData()
            {
            }
        }

        public class GanttSingleRule
        {
            /// <summary>
            /// Unbroken runs of iterations in which the rule is present.
            /// </summary>
            public List<GanttSegment> segments;
            public string category;

            public GanttSingleRule()
            {
            }
        }

        public class GanttSegment
        {
            /// <summary>
            /// One-based first iteration of the run, and the number of iterations it lasts.
            /// </summary>
            public int start;
            public int duration;
            public string color;
            public string task;

            public GanttSegment()
            {
            }
        }

        /// <summary>
        /// Turns each rule's presence across iterations into run-length segments for the chart. A
        /// segment opens when the rule appears and grows while the rule stays. It is stored when
        /// the rule disappears, or when the last iteration ends with it still open. Rules with the
        /// same left-hand symbol share one colour, drawn at random on each call, so colours differ
        /// between reports.
        /// </summary>
        public string getGanttJS(Result obtainedResult)
        {
            bool isSegmentOpen;
            GanttData gd = new GanttData();
            gd.dataProvider = new List<GanttSingleRule>();
            Random r = new Random();
            Dictionary<string, string> colorDict = new Dictionary<string, string>();

            foreach (ReportRule rr in obtainedResult.getRulesFromAllIterations())
            {
                isSegmentOpen = false;
                GanttSingleRule gsr = new GanttSingleRule();
                gsr.category = rr.Rule.ToString();
                gsr.segments = new List<GanttSegment>();

                GanttSegment segment = null;
                string leftSym = rr.Rule.Left.Value.ToString();
                string color;
                if (colorDict.ContainsKey(leftSym))
                {
                    color = colorDict[leftSym];
                }
                else
                {
                    // Random.Next excludes its upper bound, so each colour channel lies between 0
                    // and 254.
                    color = ColorTranslator.ToHtml(Color.FromArgb(r.Next(0, 255), r.Next(0, 255), r.Next(0, 255)));
                    colorDict.Add(leftSym, color);
                }

                // Trace for a rule present in iterations 0, 1 and 3 of four. At i=0 a segment
                // opens with start 1 and duration 1, and at i=1 it extends to duration 2. At i=2
                // it is closed and stored. At i=3 a new one opens with start 4 and, being last, is
                // stored too, giving segments (1,2) and (4,1).
                for (int i = 0; i < obtainedResult.Iterations.Count; i++)
                {
                    bool currentOpening = obtainedResult.Iterations[i].Rules.Contains(rr);

                    if (currentOpening && !isSegmentOpen)
                    {
                        segment = new GanttSegment();
                        segment.start = i + 1;
                        segment.color = color;
                        segment.duration = 1;
                        segment.task = rr.Rule.ToString();
                        isSegmentOpen = true;
                    }
                    else if (currentOpening && isSegmentOpen)
                    {
                        segment.duration = segment.duration + 1;
                    }
                    else if (!currentOpening && isSegmentOpen)
                    {
                        gsr.segments.Add(segment);
                        isSegmentOpen = false;
                    }

                    // Without this, a run still open at the end would never be stored. It fires
                    // only when the last iteration contains the rule, and the close branch needs
                    // the rule to be absent, so a segment is never stored twice.
                    if (currentOpening && i == obtainedResult.Iterations.Count - 1)
                    {
                        gsr.segments.Add(segment);
                    }
                }

                gd.dataProvider.Add(gsr);
            }

            // Cuts the outer brackets off the serialized list, leaving comma-separated objects for
            // the template to place; an empty list becomes an empty string.
            string json = new JavaScriptSerializer().Serialize(gd.dataProvider);
            json = json.Substring(1, json.Length - 2);

            // Slots are the first axis value 1, the iteration count plus one as the last value so
            // a segment starting in the final iteration fits, the objects, and thirty times the
            // rule count.
            return format(parts[HtmlParts.GANTT], new string[] { "1", (obtainedResult.Iterations.Count + 1).ToString(), json, (30 * obtainedResult.getRulesFromAllIterations().Count).ToString() });
        }

        /// <summary>
        /// Graph node whose data object holds the symbol text as both id and label; edges refer to
        /// nodes by this same text.
        /// </summary>
        public class GraphNode
        {
            public GraphNodeData data;

            public GraphNode(Symbol s)
            {
                data = new GraphNodeData();
                data.id = s.Value.ToString();
                data.name = s.Value.ToString();
                data.weight = 0;

                // Terminal is checked before start, so the first matching category decides the
                // look: a blue rectangle for terminals, a red triangle for the start symbol and a
                // black ellipse for other non-terminals.
                if (s.isTerminal())
                {
                    data.faveShape = "rectangle";
                    data.faveColor = "#0000ff";
                }
                else if(s.isStart())
                {
                    data.faveShape = "triangle";
                    data.faveColor = "#ff0000";
                } else {
                    data.faveShape = "ellipse";
                    data.faveColor = "#000000";
                }
            }
        }

        public class GraphNodeData
        {
            public string id;
            public string name;
            public int weight;
            public string faveColor;
            public string faveShape;

            public GraphNodeData()
            {
            }
        }

        /// <summary>
        /// Directed edge from a rule's left symbol to one right symbol. It is blue for terminal
        /// rules, red for the first right symbol of a non-terminal rule and black for the second.
        /// </summary>
        public class GraphEdge
        {
            public GraphEdgeData data;

            public GraphEdge(Symbol a, Symbol b, bool isLeft, bool isTerminal)
            {
                data = new GraphEdgeData();
                data.source = a.Value.ToString();
                data.target = b.Value.ToString();
                data.faveColor = isTerminal ? "#0000ff" : (isLeft ? "#ff0000" : "#000000");
                data.strength = 1;
            }

            /// <summary>
            /// Two edges are equal when source and target match, whatever their colour.
            /// List.Contains relies on this to drop repeated edges, so the first edge added for a
            /// pair keeps its colour.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null || this.GetType() != obj.GetType())
                    return false;
                GraphEdge otherObj = (GraphEdge)obj;

                return otherObj.data.source.Equals(data.source) && otherObj.data.target.Equals(data.target);
            }
        }

        public class GraphEdgeData
        {
            public string source;
            public string target;
            public string faveColor;
            public int strength;

            public GraphEdgeData()
            {
            }
        }

        /// <summary>
        /// Builds node and edge JSON for the final grammar. A terminal rule yields one edge to
        /// Right1, and any other rule yields edges to Right1 and Right2. For A→BB only one edge
        /// from A to B survives deduplication, and it keeps the red colour of the Right1 edge.
        /// </summary>
        public string getGrammarGraph(Result obtainedResult)
        {
            List<GraphNode> nodes = new List<GraphNode>();
            List<GraphEdge> edges = new List<GraphEdge>();

            foreach (Symbol s in obtainedResult.FinalGrammar.Symbols)
            {
                nodes.Add(new GraphNode(s));
            }
            foreach (Rule r in obtainedResult.FinalGrammar.Rules)
            {
                GraphEdge ge;
                if (r.isTerminal() == true)
                {
                    ge = new GraphEdge(r.Left, r.Right1, true, true);
                    if (!edges.Contains(ge))
                        edges.Add(ge);
                }
                else
                {
                    ge = new GraphEdge(r.Left, r.Right1, true, false);
                    if (!edges.Contains(ge))
                        edges.Add(ge);

                    ge = new GraphEdge(r.Left, r.Right2, false, false);
                    if (!edges.Contains(ge))
                        edges.Add(ge);
                }
            }

            return format(parts[HtmlParts.GRAMMAR_GRAPH], new string[] { new JavaScriptSerializer().Serialize(nodes), new JavaScriptSerializer().Serialize(edges) });
        }

        /// <summary>
        /// One point of the ROC chart, with the point's X stored as specifity and Y as sensitivity;
        /// the field names become JSON property names.
        /// </summary>
        public class RocCharttResult
        {
            public double specifity;
            public double sensitivity;
            public double fitness;

            public RocCharttResult()
            {
            }
        }

        /// <summary>
        /// Returns the ROC tab body when a curve is given and an empty string otherwise.
        /// </summary>
        public string getSpecificAdditionalTabContent(ROCCurve roc)
        {
            if (roc != null)
            {
                return getRocTabContent(roc);
            }

            return "";
        }

        public string getSpecificAddditionalTabs(ROCCurve roc)
        {
            if(roc != null)
            {
                return getRocTab();
            }

            return "";
        }

        /// <summary>
        /// Serialises the curve points sorted by ascending X for the chart, then appends the
        /// tables, which keep the curve's own point order.
        /// </summary>
        public string getRocTabContent(ROCCurve roc)
        {
            List<RocCharttResult> rocCharts = new List<RocCharttResult>();
            for (int i = 0; i < roc.Points.Count; i++)
            {
                RocCharttResult rr = new RocCharttResult();
                rr.sensitivity = roc.Points[i].Y;
                rr.specifity = roc.Points[i].X;
                rr.fitness = roc.Points[i].Fitness;

                rocCharts.Add(rr);
            }

            rocCharts.Sort((x, y) => x.specifity.CompareTo(y.specifity));

            string serialized = new JavaScriptSerializer().Serialize(rocCharts);

            return format(parts[HtmlParts.ROC], new string[] { serialized, getROCTables(roc) });
        }

        /// <summary>
        /// ROC tab header; it carries the active class, so when a curve exists this tab is the
        /// selected one.
        /// </summary>
        public string getRocTab()
        {
            return "<li class=\"active\"><a data-toggle=\"tab\" href=\"#roctab\"><span class=\"label label-warning\">ROC</span> ROC</a></li>";
        }

        /// <summary>
        /// Gives the default tab the active class attribute only when there is no ROC tab, so just
        /// one header is active.
        /// </summary>
        public string insertIntoDefaultTabWhenNoAdditional(ROCCurve roc)
        {
            if (roc != null)
                return "";
            else
                return " class=\"active\"";
        }

        /// <summary>
        /// Makes the same choice for the default tab's content pane, where the markers are the
        /// classes in active instead of an attribute.
        /// </summary>
        public string insertIntoTabContentWhenNoAdditional(ROCCurve roc)
        {
            if (roc != null)
                return "";
            else
                return " in active";
        }

        /// <summary>
        /// Splits the points into tables of at most twenty rows. With 45 points a new list starts
        /// at i = 0, 20 and 40. The first two are stored when the next one starts and the last
        /// after the loop, giving tables of 20, 20 and 5. A curve with no points gives an empty
        /// string.
        /// </summary>
        public string getROCTables(ROCCurve roc)
        {
            int splitBy = 20;
            List<List<ROCPoint>> nests = new List<List<ROCPoint>>();
            List<ROCPoint> currentL = null;
            for (int i = 0; i < roc.Points.Count; i++)
            {
                if (i % splitBy == 0)
                {
                    if (currentL != null)
                        nests.Add(currentL);
                    currentL = new List<ROCPoint>();
                }

                currentL.Add(roc.Points[i]);
            }
            if (currentL != null && currentL.Count != 0)
                nests.Add(currentL);

            string final = "";
            foreach (List<ROCPoint> rp in nests)
            {
                final += getROCTable(rp);
            }

            return final;
        }

        /// <summary>
        /// One row per point: parameter rounded to three decimals, X, Y and fitness to two, F1 as #
        /// when NaN, and an empty sixth slot.
        /// </summary>
        public string getROCTable(List<ROCPoint> singleList)
        {
            string examples = "";
            for (int i = 0; i < singleList.Count; i++)
            {
                examples += format(parts[HtmlParts.ROC_TABLE_EXAMPLE],
                    new string[] {
                        Math.Round(singleList[i].Param, 3).ToString(),
                        Math.Round(singleList[i].X, 2).ToString(),
                        Math.Round(singleList[i].Y, 2).ToString(),
                        Math.Round(singleList[i].Fitness, 2).ToString(),
                        (double.IsNaN(singleList[i].F1) ? "#" : Math.Round(singleList[i].F1, 2).ToString()),
                        ""
                    });
            }

            return format(parts[HtmlParts.ROC_TABLE],
                        new string[] { examples }
                );
        }

        /// <summary>
        /// Lists the run settings in sections. The algorithm's own section comes first, and only
        /// FGCS and sGCS have one. The general, fitness, covering, genetic and crowding sections
        /// follow in a fixed order. Values go through ToString, so enums show their names and
        /// numbers use the current culture's format.
        /// </summary>
        public string getParametersTab(Result obtainedResults, Type algUsed)
        {
            string parameters = "";

            if (algUsed.Equals(typeof(FGCS)))
            {
                parameters = addParametersTitle(parameters, "Fuzzy params");
                // The fuzzy functions are shown by their runtime class name, not by their
                // settings.
                parameters = addParametersSingle(parameters, "Membership function ", obtainedResults.Settings.fertilityMembershipFunction.GetType().Name);
                parameters = addParametersSingle(parameters, "T Norm", obtainedResults.Settings.tNorm.GetType().Name);
                parameters = addParametersSingle(parameters, "S Norm", obtainedResults.Settings.sNorm.GetType().Name);
                parameters = addParametersSingle(parameters, "Defuzzification threshold", obtainedResults.Settings.fThreshold.ToString());
            }
            if (algUsed.Equals(typeof(sGCS.sGCS)))
            {
                parameters = addParametersTitle(parameters, "Stochastic params");
                parameters = addParametersSingle(parameters, "Mode", obtainedResults.Settings.sMode.ToString());
                parameters = addParametersSingle(parameters, "Parsing threshold", obtainedResults.Settings.parsingThreshold.ToString());
            }            

            parameters = addParametersTitle(parameters, "General params");
            parameters = addParametersSingle(parameters, "Max evolutionary steps", obtainedResults.Settings.maxEvolutionarySteps.ToString());
            parameters = addParametersSingle(parameters, "[n_n] Non-terminal symbols", obtainedResults.Settings.nonTerminalSymbolsNumber.ToString());
            parameters = addParametersSingle(parameters, "[n_start] Non-terminal productions", obtainedResults.Settings.nonTerminalProductionsNumber.ToString());
            parameters = addParametersSingle(parameters, "[f_cor] Is grammar correction enabled", obtainedResults.Settings.isGrammarCorrectionAllowed.ToString());
            parameters = addParametersSingle(parameters, "Crowding type", obtainedResults.Settings.crowdingType.ToString());
            parameters = addParametersSingle(parameters, "Remove unused rules after learning cycle", obtainedResults.Settings.removeGammarUnusedRulesAfterLearning.ToString());
            parameters = addParametersSingle(parameters, "Allow lock removal algorithm", obtainedResults.Settings.allowLockRemovalAlgorithm.ToString());
            parameters = addParametersSingle(parameters, "Initialize population with random rules ", obtainedResults.Settings.initializeWithRandomRules.ToString());
            parameters = addParametersSingle(parameters, "Remove rules parsing only at the end of iteration", obtainedResults.Settings.removeParsingOnlyNegativeRulesAtEndOfIteration.ToString());

            parameters = addParametersTitle(parameters, "Fitness params");
            parameters = addParametersSingle(parameters, "[w_p] Properly parsed rule weight", obtainedResults.Settings.weightProperPrasedRule.ToString());
            parameters = addParametersSingle(parameters, "[w_n] Invalidly parsed rule weight", obtainedResults.Settings.weightNonproperParsedRule.ToString());
            parameters = addParametersSingle(parameters, "[w_c] Weight of classic function", obtainedResults.Settings.weightClassicFitness.ToString());
            parameters = addParametersSingle(parameters, "[w_f] Weight of fertility function", obtainedResults.Settings.weightFertilityFitness.ToString());
            parameters = addParametersSingle(parameters, "[f_0] Fitness of non-used rule", obtainedResults.Settings.nonUsedRuleFitness.ToString());
            parameters = addParametersSingle(parameters, "[ba] Base amount", obtainedResults.Settings.baseAmount.ToString());
            parameters = addParametersSingle(parameters, "[raf] Base amount reduction coefficient", obtainedResults.Settings.baseAmountReductionCoefficient.ToString());

            parameters = addParametersTitle(parameters, "Covering params");
            parameters = addParametersSingle(parameters, "[f_CS] Allow start covering", obtainedResults.Settings.isStartCoveringAllowed.ToString());
            parameters = addParametersSingle(parameters, "[f_CP] Allow full covering", obtainedResults.Settings.isFullCoveringAllowed.ToString());
            parameters = addParametersSingle(parameters, "[f_CU] Allow universal covering", obtainedResults.Settings.isUniversalCoveringAllowed.ToString());
            parameters = addParametersSingle(parameters, "[p_a] Agressive covering probability", obtainedResults.Settings.agressiveCoveringProbability.ToString());

            parameters = addParametersTitle(parameters, "Genetic Algorithm params");
            parameters = addParametersSingle(parameters, "[f_ga] GA allowed ", obtainedResults.Settings.isGAAllowed.ToString());
            parameters = addParametersSingle(parameters, "[f_1_ga] First rule selection type", obtainedResults.Settings.firstRuleSelectionType.ToString());
            parameters = addParametersSingle(parameters, "[f_2_ga] Second rule selection type", obtainedResults.Settings.secondRuleSelectionType.ToString());
            parameters = addParametersSingle(parameters, "[p_k] Crossing probability", obtainedResults.Settings.crossingProbability.ToString());
            parameters = addParametersSingle(parameters, "[p_i] Inversion probability", obtainedResults.Settings.inverseProbability.ToString());
            parameters = addParametersSingle(parameters, "[p_m] Mutation probability", obtainedResults.Settings.mutationProbability.ToString());

            parameters = addParametersTitle(parameters, "Crowding params");
            parameters = addParametersSingle(parameters, "[ts] Initial population size", obtainedResults.Settings.ts.ToString());
            parameters = addParametersSingle(parameters, "[n_elit] Number of elite rules", obtainedResults.Settings.eliteRulesNumber.ToString());
            parameters = addParametersSingle(parameters, "[cs] Crowding population", obtainedResults.Settings.crowdingPopulation.ToString());
            parameters = addParametersSingle(parameters, "[cf] Crowding factor", obtainedResults.Settings.crowdingFactor.ToString());
            parameters = addParametersSingle(parameters, "Reversed roulette removing rules count", obtainedResults.Settings.reversedRouletteRuleCount.ToString());


            // The learning set name fills the first slot and the accumulated sections fill the
            // second.
            return format(parts[HtmlParts.PARAMETERS_MAIN], new string[] {
                                                                    obtainedResults.LearningSetName, parameters
                });
        }

        /// <summary>
        /// Returns the input with the title markup appended; strings are immutable, so callers must
        /// assign the result back.
        /// </summary>
        public string addParametersTitle(string parameters, string title)
        {
            parameters += format(parts[HtmlParts.PARAMETERS_TITLE], new string[] { title });

            return parameters;
        }

        /// <summary>
        /// Appends one name-and-value row; as with addParametersTitle, the result must be assigned
        /// back.
        /// </summary>
        public string addParametersSingle(string parameters, string paramName, string paramValue)
        {
            parameters += format(parts[HtmlParts.PARAMETERS_SINGLE], new string[] { paramName, paramValue });

            return parameters;
        }

        /// <summary>
        /// Fills the generator template's thirteen slots. Each of cfg and cnf supplies symbols,
        /// rules, a graph and saved text, with the two graphs drawn in separate containers cy and
        /// cy2. One timestamp serves both the page and the test set selectors. omphalos is shown in
        /// scientific notation with two decimals, so 12345 becomes 1.23E+004.
        /// </summary>
        public string getReportAsResult(GeneratorCFG cfg, GeneratorCFG cnf, double omphalos, List<GeneratorTestData> testSets, string reportUrl)
        {
            string now = DateTime.Now.ToString("yyyy-MM-dd_HHmmss");

            return format(parts[HtmlParts.GENERATOR_TEMPLATE], new string[] {
                    getSymbolsToGenRep(cfg), getRulesToGenRep(cfg), getGeneratorGraph(cfg, "cy"), getTestSetSelectors(cfg, testSets, now),
                    getGrammarToSave(cfg), now, getRulesToGenRep(cnf), getTestSetsGeneratorExamples(testSets),
                    getSymbolsToGenRep(cnf), getGeneratorGraph(cnf, "cy2"), getGrammarToSave(cnf), reportUrl, String.Format("{0:E2}", omphalos)
            });
        }

        /// <summary>
        /// One symbol entry per terminal, then one per non-terminal, each in its list's order.
        /// </summary>
        public string getSymbolsToGenRep(GeneratorCFG cfg)
        {
            StringBuilder sb = new StringBuilder();

            foreach (GeneratorSymbol sym in cfg.terminalSymbols)
            {
                sb.Append(format(parts[HtmlParts.GENERATOR_SYMBOL], new string[] { sym.ToString() }));
            }
            foreach (GeneratorSymbol sym in cfg.nonTerminalSymbols)
            {
                sb.Append(format(parts[HtmlParts.GENERATOR_SYMBOL], new string[] { sym.ToString() }));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Produces the grammar as text: every terminal, then every non-terminal, then each rule as
        /// left-&gt;right with the right symbols joined without separators. The separator is
        /// written as the literal characters \r\n, not an actual line break, so a rule A with right
        /// side B C appears as A-&gt;BC followed by that text.
        /// </summary>
        public string getGrammarToSave(GeneratorCFG cfg)
        {
            StringBuilder sb = new StringBuilder();

            foreach (Symbol sym in cfg.terminalSymbols)
            {
                sb.Append(sym.ToString() + "\\r\\n");
            }
            foreach (Symbol sym in cfg.nonTerminalSymbols)
            {
                sb.Append(sym.ToString() + "\\r\\n");
            }

            foreach (GeneratorRule grule in cfg.rules)
            {
                StringBuilder rightPart = new StringBuilder();
                List<GeneratorSymbol> rightSym = grule.getRightSymbols();
                foreach (GeneratorSymbol ri in rightSym)
                    rightPart.Append(ri.ToString());                

                sb.Append(grule.getLeftSymbol().ToString());
                sb.Append("->");
                sb.Append(rightPart.ToString());
                sb.Append("\\r\\n");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Formats each rule for the generator report, with the left symbol and the joined right
        /// symbols as the two slots.
        /// </summary>
        public string getRulesToGenRep(GeneratorCFG cfg)
        {
            StringBuilder sb = new StringBuilder();

            foreach (GeneratorRule grule in cfg.rules)
            {
                StringBuilder rightPart = new StringBuilder();
                List<GeneratorSymbol> rightSym = grule.getRightSymbols();
                foreach (GeneratorSymbol ri in rightSym)
                    rightPart.Append(ri.ToString());

                sb.Append(format(parts[HtmlParts.GENERATOR_RULE], new string[] { grule.getLeftSymbol().ToString(), rightPart.ToString() }));
            }

            return sb.ToString();
        }

        /// <summary>
        /// One selector per test set, numbered from 0 in list order; getTestSetsGeneratorExamples
        /// numbers the containers the same way.
        /// </summary>
        public string getTestSetSelectors(GeneratorCFG cfg, List<GeneratorTestData> testSets, string date)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < testSets.Count; i++)
            {
                sb.Append(getTestSetSelector(cfg, testSets[i], i, date));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Picks a coloured label from the set type and, for the Minimal, GenRGenS and Levenstein
        /// variants, an extra badge; a type with no case leaves both empty. Only the first set is
        /// marked active, and the set's Abbadingo text is embedded in the selector.
        /// </summary>
        public string getTestSetSelector(GeneratorCFG cfg, GeneratorTestData testSet, int no, string date)
        {
            string type = "";
            string badge = "";
            switch (testSet.MSetType)
            {
                case GeneratorTestData.SetType.NEGATIVE:                    
                    type = "<span class=\"label label-danger\">Negative</span>";
                    break;
                case GeneratorTestData.SetType.POSITIVE_MINIMAL:                    
                    type = "<span class=\"label label-success\">Positive</span>";
                    badge = "<span class=\"badge\">Minimal</span>";
                    break;
                case GeneratorTestData.SetType.POSITIVE_GENRGENS:                    
                    type = "<span class=\"label label-success\">Positive</span>";
                    badge = "<span class=\"badge\">GenRGenS</span>";
                    break;
                case GeneratorTestData.SetType.NEGATIVE_LEVENSTEIN:                    
                    type = "<span class=\"label label-danger\">Negative</span>";
                    badge = "<span class=\"badge\">Levenstein</span>";
                    break;
                case GeneratorTestData.SetType.POSITIVE:                    
                    type = "<span class=\"label label-success\">Positive</span>";
                    break;
            }
            return format(parts[HtmlParts.GENERATOR_TESTSET_SELECTOR], new string[] {
                 no.ToString(), testSet.getTestData().Count.ToString(), no == 0 ? "class='active'" : "", testSetAsAbbadingo(cfg, testSet), date,
                 type, badge
            });
        }
        
        public string getTestSetsGeneratorExamples(List<GeneratorTestData> testSets)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < testSets.Count; i++)
            {
                sb.Append(getSingleTSGeneratorExamples(testSets[i], i));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Renders one entry per example, coloured by its expected label, inside a container that
        /// is active only for the first set.
        /// </summary>
        public string getSingleTSGeneratorExamples(GeneratorTestData testSet, int no)
        {
            StringBuilder examples = new StringBuilder();

            foreach (TestExample te in testSet.getTestData())
            {
                examples.Append(format(parts[HtmlParts.GENERATOR_TESTEXAMPLE], new string[] {
                    te.Sequence, te.Positive ?  "success" : "danger"
                }));
            }

            return format(parts[HtmlParts.GENERATOR_TESTSET_CONTAINER], new string[] { no.ToString(), no == 0 ? "active" : "", examples.ToString() });
        }

        /// <summary>
        /// Writes a test set as Abbadingo text. The header holds the example count and the number
        /// of terminal symbols. Each example then gets a line with its label (1 positive, 0
        /// negative), its length and its characters separated by spaces, so a positive example abb
        /// becomes 1 3 a b b. Each character counts as one symbol, and lines end with the literal
        /// text \r\n.
        /// </summary>
        public static string testSetAsAbbadingo(GeneratorCFG cfg, TestData testSet)
        {
            List<TestExample> exms = testSet.getTestData();
            StringBuilder sb = new StringBuilder();
                        
            sb.Append(exms.Count);
            sb.Append(" ");
            sb.Append(cfg.terminalSymbols.Count);
            sb.Append("\\r\\n");

            foreach (TestExample ex in exms)
            {
                sb.Append(ex.Positive ? "1" : "0");
                sb.Append(" ");
                sb.Append(ex.Sequence.Length);

                string seq = ex.Sequence;
                for (int i = 0; i < seq.Length; i++)
                {
                    char c = seq[i];
                    sb.Append(" ");
                    sb.Append(c);
                }
                sb.Append("\\r\\n");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds a generator grammar graph with one node per terminal and non-terminal. Each rule
        /// adds one edge from its left symbol to each distinct right symbol. Every edge is created
        /// with the terminal flag, so all of them are blue. containerName fills the third slot,
        /// which keeps the two graphs of one report apart.
        /// </summary>
        public string getGeneratorGraph(GeneratorCFG cfg, string containerName)
        {
            List<GraphNode> nodes = new List<GraphNode>();
            List<GraphEdge> edges = new List<GraphEdge>();

            foreach (Symbol s in cfg.terminalSymbols)
            {
                nodes.Add(new GraphNode(s));
            }
            foreach (Symbol s in cfg.nonTerminalSymbols)
            {
                nodes.Add(new GraphNode(s));
            }
            foreach (GeneratorRule r in cfg.rules)
            {
                GraphEdge ge;
                List<GeneratorSymbol> rightSym = r.getRightSymbols();
                foreach (Symbol sym in rightSym)
                {
                    ge = new GraphEdge(r.getLeftSymbol(), sym, true, true);
                    if (!edges.Contains(ge))
                        edges.Add(ge);
                }
            }

            return format(parts[HtmlParts.GENERATOR_GRAPH], new string[] { new JavaScriptSerializer().Serialize(nodes), new JavaScriptSerializer().Serialize(edges), containerName });
        }

        /// <summary>
        /// Linear map f(x) = A*(x - DX) + B, shifted so that x = DX gives B; the default instance
        /// returns 0 for every x.
        /// </summary>
        public class LinearFunction
        {
            private double A;
            private double B;
            private double DX;

            public LinearFunction()
            {
                A = 0;
                B = 0;
                DX = 0;
            }

            /// <summary>
            /// Argument order is slope, shift, offset, matching the k, min and base values passed
            /// by the scale builders.
            /// </summary>
            public LinearFunction(double a, double dx, double b)
            {
                A = a;
                B = b;
                DX = dx;
            }

            public double getValue(double x)
            {
                return A * (x - DX) + B;
            }
        }

        /// <summary>
        /// Precomputed markup for one rule in an iteration view; each field is a string that fills
        /// one slot of the iteration rule template.
        /// </summary>
        public class RuleParam
        {
            public string sourceRule;
            public string childRule;
            public string covering;
            public string mutation;
            public string crossover;
            public string inverse;
            public string color;
            public string size;
            public string title;
            public string leftSymbol;
            public string right1Symbol;
            public string right2Symbol;
            public string crowding;
            public string badRule;
            public string delock;

            /// <summary>
            /// Marks are chosen by flag, and where two flags overlap the later check wins. A rule
            /// flagged as both parents shows 2, both crossover flags show 2, and both child flags
            /// show 12 because of the extra final check.
            /// </summary>
            public RuleParam(VisGenerator generator, ReportRule rr, LinearFunction ppf, LinearFunction glpa)
            {
                sourceRule = "";
                if (rr.IsParentOne)
                    sourceRule = generator.format(generator.parts[HtmlParts.SOURCE], new string[] { "1" });
                if (rr.IsParentTwo)
                    sourceRule = generator.format(generator.parts[HtmlParts.SOURCE], new string[] { "2" });

                childRule = "";
                if (rr.IsChildOne)
                    childRule = generator.format(generator.parts[HtmlParts.TARGET], new string[] { "1" });
                if (rr.IsChildTwo)
                    childRule = generator.format(generator.parts[HtmlParts.TARGET], new string[] { "2" });
                if (rr.IsChildOne && rr.IsChildTwo)
                    childRule = generator.format(generator.parts[HtmlParts.TARGET], new string[] { "12" });

                covering = "";
                if (rr.Covered)
                    covering = generator.parts[HtmlParts.COVERING];

                mutation = "";
                // One mutation mark for any mutated part; the mutated symbols themselves are
                // tinted red further down.
                if (rr.LeftMutated || rr.Right1Mutated || rr.Right2Mutated)
                    mutation = generator.parts[HtmlParts.MUTATION];

                crossover = "";
                if (rr.Right1crossovered)
                    crossover = generator.format(generator.parts[HtmlParts.CROSSOVER], new string[] { "1" });
                if (rr.Right2crossovered)
                    crossover = generator.format(generator.parts[HtmlParts.CROSSOVER], new string[] { "2" });

                inverse = "";
                if (rr.Inverted)
                    inverse = generator.parts[HtmlParts.INVERSION];

                color = generator.getRuleColor(glpa, rr);
                size = generator.getRuleSize(ppf, rr);

                leftSymbol = rr.LeftMutated ? generator.format(generator.parts[HtmlParts.COLOURED_SYMBOL], new string[] { "#F00", rr.Rule.Left.ToString() }) : rr.Rule.Left.ToString();
                right1Symbol = rr.Right1Mutated ? generator.format(generator.parts[HtmlParts.COLOURED_SYMBOL], new string[] { "#F00", rr.Rule.Right1.ToString() }) : rr.Rule.Right1.ToString();
                // Right2 is null for rules with a single right symbol, which then show no second
                // symbol.
                right2Symbol = "";
                if (rr.Rule.Right2 != null)
                    right2Symbol = rr.Right2Mutated ? generator.format(generator.parts[HtmlParts.COLOURED_SYMBOL], new string[] { "#F00", rr.Rule.Right2.ToString() }) : rr.Rule.Right2.ToString();

                // Same tooltip text as in getGrammar: the rule, the separator, then one line per
                // description.
                title = rr.Rule.Left + " &#8594; " + rr.Rule.Right1 + rr.Rule.Right2 + "&#013;";
                title += "------";
                for (int i = 0; i < rr.Descriptions.Count; i++)
                {
                    title += "&#013;";
                    title += rr.Descriptions[i];
                }

                delock = rr.SelectiveDeLockRemoved ? generator.parts[HtmlParts.DELOCK] : "";
                crowding = rr.Crowding ? generator.parts[HtmlParts.CROWDING] : "";
                badRule = rr.BadRule ? generator.parts[HtmlParts.BADRULE] : "";
            }

            /// <summary>
            /// The fifteen values must stay in this order, because the template refers to them by
            /// position.
            /// </summary>
            public string generateString(VisGenerator generator)
            {
                return generator.format(generator.parts[HtmlParts.ITERATION_RULE], new string[] {
                    sourceRule, childRule, covering, mutation, crossover, inverse, color, size, title,
                    leftSymbol, right1Symbol, right2Symbol, crowding, badRule, delock
                });
            }
        }
    }
}
