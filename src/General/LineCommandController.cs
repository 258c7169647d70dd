/*
 * Reads command-line arguments and runs either a grammar and test-set generation job or a
 * grammar-learning job with benchmark output. Arguments are grouped into dash-prefixed commands
 * with their trailing values, and each handler only records options in instance fields;
 * single-valued options keep the last value given, while -i and -p accumulate. runSim then reads
 * those fields once. If a generator command set genMode, it builds or parses a grammar and writes
 * test sets or a report within a time limit. Otherwise it builds a learner from settings, trains
 * on each input set, benchmarks, and writes reports, a grammar file and a CSV row.
 */
using GCS.InputData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using GCS.GCSBase;
using System.IO;
using System.Windows.Forms;
using System.Web.UI;
using System.Reflection;
using GCS.UI;
using System.Xml.Serialization;
using GCS.UI.Controllers;
using GCS.Visualisation;
using GCS.GCS;
using GCS.GCSBase.Helpers;
using GCS.Generator;

namespace GCS.General
{
    public class LineCommandController
    {
        [DllImport("kernel32.dll")]
        private static extern bool AttachConsole(int dwProcessId);
        private const int ATTACH_PARENT_PROCESS = -1;

        /// <summary>
        /// One parsed command: the flag text without its dash and the plain arguments that followed
        /// it, in order.
        /// </summary>
        private class LineCommand
        {
            private string command;
            private List<string> values;
            public LineCommand()
            {
                values = new List<string>();
            }
            public void addValue(string value)
            {
                Values.Add(value);
            }
            /// <summary>
            /// True until a command name is assigned; getCommandsFromArgs sets the name right after
            /// construction, so any instance it keeps has one.
            /// </summary>
            public bool isEmpty()
            {
                return command == null;
            }

            public string Command { get => command; set => command = value; }
            public List<string> Values { get => values; set => values = value; }
        }

        /// <summary>
        /// Command names as typed after the dash, e.g. "-i a.txt b.txt" reaches handleInput with
        /// both files; matching in dispatchCommand is case-sensitive.
        /// </summary>
        public const string INPUT = "i";
        public const string OUTPUT = "o";
        public const string TEST = "t";
        public const string SETTINGS = "s";
        public const string PARAMETER = "p";
        public const string ALG = "a";

        /// <summary>
        /// Generator commands; each of them except the timeout can switch runSim into generation
        /// mode instead of learning.
        /// </summary>
        public const string GENERATOR_LANGUAGE = "g";
        public const string GENERATOR_LOAD = "gl";
        public const string GENERATOR_REPORT = "gr";
        public const string GENERATOR_TESTSET = "gt";
        public const string GENERATOR_NEGATIVE_TESTSET = "gn";
        public const string GENERATOR_NEGATIVE_LEVENSTEIN_TESTSET = "gnl";
        public const string GENERATOR_TIMEOUT = "tout";

        /// <summary>
        /// Values accepted by -a; any other text, or no -a at all, selects the plain GCS learner.
        /// </summary>
        public const string ALG_GCS = "GCS";
        public const string ALG_SGCS = "sGCS";
        public const string ALG_FGCS = "fGCS";

        public const string GRAMMARS_DICT = "grammars";
        public const string REPORTS_DICT = "reports";

        /// <summary>
        /// Seconds allowed for a generation run that prints a report; runSim multiplies by
        /// MS_IN_SEC.
        /// </summary>
        public const int GEN_TIMEOUT = 30;
        public const string CFG_FILENAME = "grammar_cnf.txt";
        /// <summary>
        /// The {no} placeholder is replaced by a running count of POSITIVE sets, so the first is
        /// saved as positive_1_testset.txt.
        /// </summary>
        public const string POSITIVE_FILENAME = "positive_{no}_testset.txt";
        public const string POSITIVE_MIN_FILENAME = "positive_min_testset.txt";
        public const string POSITIVE_GENRGENS_FILENAME = "positive_genrgens_testset.txt";
        public const string NEGATIVE_FILENAME = "negative_testset.txt";
        public const string NEGATIVE_LEVENSTEIN_FILENAME = "negative_levenstein_testset.txt";
        public const string SAVE_DIR = "saved";
        public const string SAVED_GEN_EXT = ".html";
        /// <summary>
        /// Prefix to which runSim appends the random save id when embedding a reference in the
        /// generation report.
        /// </summary>
        public const string REPORT_URL_PREFIX = "http://reports.example/report.php?id=";
        public const int MS_IN_SEC = 1000;

        /// <summary>
        /// Options collected by the handlers before runSim; inputSets grows with every -i, the
        /// single-valued ones hold the last value given.
        /// </summary>
        private List<String> inputSets = new List<string>();
        private string outputDict;
        private string settingsPath;
        private string testSet;
        private string selectedAlg;
        private int timeout;
        private Dictionary<string, string> settingsParams = new Dictionary<string, string>();
        private List<string> reports = new List<string>();
        private string grammarFileName;
        /// <summary>
        /// resultsList receives one result per learning set; finalResults holds the benchmark on
        /// the test set and feeds the CSV row.
        /// </summary>
        private List<Result> resultsList = new List<Result>();
        private Results finalResults;

        /// <summary>
        /// Generation options; genMode is set by the generator handlers and decides which branch
        /// runSim takes.
        /// </summary>
        private bool genMode;
        private bool genTestSet;
        private bool printGenReport;
        private bool genMinPosTestset;
        private bool genRGens;
        private int genRGenSExamples;
        private int genRGenSLength;
        private string inputRulesNonParsed;
        /// <summary>
        /// -1 here and the zero defaults of levenNo and gci mean "not requested": runSim generates
        /// negative sets only when the count is above zero and uses the gci constructor only when
        /// gci is non-zero.
        /// </summary>
        private int negativeNo = -1;
        private int negativeMin;
        private int negativeMax;
        private int levenNo;
        private int levenDistance;
        private int branchProds;
        private int parenthesisWithProds;
        private int parenthesisWithoutProds;
        private int iterativeProds;
        private int nTermSymbols;
        private int tSymbols;
        private int gci; 
        private string grammarGenPath;

        
        /// <summary>
        /// Created in the learning branch of runSim; the later helpers reach the learner through
        /// it, so they work only after that point.
        /// </summary>
        private GCSController gcsController;


        /// <summary>
        /// Returns false without running anything when there are no arguments or the first argument
        /// is not a command; otherwise applies every command in order, runs, and returns true.
        /// </summary>
        public bool runSimulationFromLine(string[] args)
        {
            if (args.Length == 0)
                return false;
            List<LineCommand> commands = getCommandsFromArgs(args);
            if (commands == null)
                return false;
            foreach (LineCommand command in commands)
                dispatchCommand(command);
            runSim();
            return true;
        }

        /// <summary>
        /// Walks the arguments once: a dash-prefixed argument closes the current group and opens a
        /// new one, any other argument is appended to the open group. Example: "-i a b -a sGCS"
        /// gives [i: a, b] and [a: sGCS]. A value before any command makes the whole parse return
        /// null.
        /// </summary>
        private List<LineCommand> getCommandsFromArgs(String[] args)
        {
            List<LineCommand> retList = new List<LineCommand>();
            LineCommand currentCommand = null;

            for(int i = 0; i < args.Length; i++)
            {
                if (isCommand(args[i]))
                {
                    if (currentCommand != null)
                        retList.Add(currentCommand);

                    currentCommand = new LineCommand();
                    currentCommand.Command = argToCommand(args[i]);
                }
                else
                {
                    if (currentCommand == null)
                        return null; // error;
                    currentCommand.addValue(args[i]);
                }
            }
            // The last group has no following command to close it, so it is added here;
            // currentCommand is non-null because the first argument must have been a command to
            // reach this line.
            if(!currentCommand.isEmpty())
                retList.Add(currentCommand);
            return retList;
        }

        private bool isCommand(string cmd)
        {
            // An empty argument is not a command and becomes a value of the open group.
            return cmd.Length > 0 && cmd[0].Equals('-');
        }

        private string argToCommand(string arg)
        {
            // Drops only the leading dash: "-gnl" becomes "gnl".
            return arg.Substring(1, arg.Length -1);
        }

        private void dispatchCommand(LineCommand lineCommand)
        {
            // Command names not listed here fall through without effect.
            switch (lineCommand.Command)
            {
                case INPUT:
                    handleInput(lineCommand.Values);
                    break;
                case OUTPUT:
                    handleOutput(lineCommand.Values);
                    break;
                case TEST:
                    handleTest(lineCommand.Values);
                    break;
                case SETTINGS:
                    handleSettings(lineCommand.Values);
                    break;
                case GENERATOR_LANGUAGE:
                    handleGeneratorLanguage(lineCommand.Values);
                    break;
                case GENERATOR_LOAD:
                    handleGeneratorLoad(lineCommand.Values);
                    break;
                case GENERATOR_REPORT:
                    handleGeneratorReport(lineCommand.Values);
                    break;
                case GENERATOR_TESTSET:
                    handleGeneratorTestSet(lineCommand.Values);
                    break;
                case GENERATOR_NEGATIVE_TESTSET:
                    handleGeneratorNegativeTestSet(lineCommand.Values);
                    break;
                case GENERATOR_NEGATIVE_LEVENSTEIN_TESTSET:
                    handleGeneratorLevensteinNegativeTestSet(lineCommand.Values);
                    break;
                case PARAMETER:
                    handleParameter(lineCommand.Values);
                    break;
                case ALG:
                    handleSelectedAlg(lineCommand.Values);
                    break;
                case GENERATOR_TIMEOUT:
                    handleTimeout(lineCommand.Values);
                    break;
            }
        }

        private void handleInput(List<string> files)
        {
            if (files == null)
                return;
            inputSets.AddRange(files);
        }
        private void handleTest(List<string> files)
        {
            // Only the first value is used; extra values are ignored.
            if (files == null || files.Count < 1)
            return;
            testSet = files[0];
        }
        private void handleOutput(List<string> outputDicts)
        {
            if (outputDicts == null || outputDicts.Count < 1)
                return;
            outputDict = outputDicts[0];
        }
        private void handleSettings(List<string> settingsPathContainer)
        {
            if (settingsPathContainer == null || settingsPathContainer.Count < 1)
                return;
            settingsPath = settingsPathContainer[0];
        }

        private void handleGeneratorReport(List<string> generatorParams)
        {
            // Its values are ignored; printGenReport also makes runSim use the fixed GEN_TIMEOUT
            // and write a report instead of test set files.
            printGenReport = true;
            genMode = true;
        }

        private void handleGeneratorTestSet(List<string> generatorParams)
        {
            genMode = true;

            // No values asks for a minimal positive set; otherwise the first two values are the
            // example count and the length passed to the GenRGens wrapper, e.g. "-gt 100 12".
            if (generatorParams.Count == 0)
            {
                genMinPosTestset = true;
            }
            else
            {
                genRGens = true;
                genRGenSExamples = int.Parse(generatorParams[0]);
                genRGenSLength = int.Parse(generatorParams[1]);
            }
        }

        private void handleGeneratorNegativeTestSet(List<string> generatorParams)
        {
            genMode = true;
            // Needs exactly three values (count, minimum, maximum); with any other count
            // generation mode is still on but negativeNo stays -1, so runSim skips the negative
            // set.
            if (generatorParams.Count == 3)
            {
                negativeNo = int.Parse(generatorParams[0]);
                negativeMin = int.Parse(generatorParams[1]);
                negativeMax = int.Parse(generatorParams[2]);
            }
        }

        private void handleGeneratorLevensteinNegativeTestSet(List<string> generatorParams)
        {
            genMode = true;
            // Needs exactly two values (count, distance); otherwise levenNo stays 0 and runSim
            // skips this set.
            if (generatorParams.Count == 2)
            {
                levenNo = int.Parse(generatorParams[0]);
                levenDistance = int.Parse(generatorParams[1]);
            }
        }

        private void handleGeneratorLanguage(List<string> generatorParams)
        {
            // Seven values give the production and symbol counts followed by the output folder;
            // two values give gci and the folder. Any other count leaves genMode unchanged.
            if (generatorParams.Count == 7)
            {
                genMode = true;
                branchProds = int.Parse(generatorParams[0]);
                parenthesisWithProds = int.Parse(generatorParams[1]);
                parenthesisWithoutProds = int.Parse(generatorParams[2]);
                iterativeProds = int.Parse(generatorParams[3]);
                nTermSymbols = int.Parse(generatorParams[4]);
                tSymbols = int.Parse(generatorParams[5]);
                grammarGenPath = generatorParams[6];
            }
            else if (generatorParams.Count == 2)
            {
                genMode = true;
                gci = int.Parse(generatorParams[0]);
                grammarGenPath = generatorParams[1];
            }
        }


        private void handleGeneratorLoad(List<string> generatorParams)
        {
            // Exactly two values: the grammar rules as one string, which runSim parses instead of
            // generating a grammar, and the output folder.
            if (generatorParams.Count == 2)
            {
                genMode = true;
                inputRulesNonParsed = generatorParams[0];
                grammarGenPath = generatorParams[1];
            }
        }

        private void handleParameter(List<string> paramsContainer)
        {
            // A name that is no field of the settings is skipped like a -p without a value.
            if (paramsContainer == null || paramsContainer.Count < 2 || typeof(Settings).GetField(paramsContainer[0]) == null)
                return;
            // Dictionary.Add throws on a name already present, so the same -p name may be given
            // only once.
            settingsParams.Add(paramsContainer[0],paramsContainer[1]);
        }

        private void handleSelectedAlg(List<string> algContainer)
        {
            if (algContainer == null || algContainer.Count < 1)
                return;
            // The name is stored as given and matched case-sensitively in runSim.
            selectedAlg = algContainer[0];
        }

        private void handleTimeout(List<string> generatorParams)
        {
            if (generatorParams.Count == 1)
            { 
                // Whole seconds; 0, the default, means no explicit limit.
                timeout = int.Parse(generatorParams[0]);
            }
        }

        /// <summary>
        /// Runs the block on a task and waits up to the given span. Returns false on timeout while
        /// the task keeps running in the background; if the block throws before the limit, Wait
        /// raises an AggregateException and its first inner exception is rethrown to the caller.
        /// </summary>
        public static bool ExecuteWithTimeLimit(TimeSpan timeSpan, Action codeBlock)
        {
            try
            {
                Task task = Task.Factory.StartNew(() => codeBlock());
                task.Wait(timeSpan);
                return task.IsCompleted;
            }
            catch (AggregateException ae)
            {
                throw ae.InnerExceptions[0];
            }
        }

        private void runSim()
        {
            if (genMode)
            {
                bool hasToEnd = false;
                // Seconds: 30 in report mode, else the -tout value, else 1000000. Example: -tout 5
                // gives 5 * 1000 = 5000 ms; the fallback gives 1,000,000,000 ms, which still fits
                // in an int.
                int time = printGenReport ? GEN_TIMEOUT : (timeout != 0 ? timeout : 1000000);

                bool tasksEnded = ExecuteWithTimeLimit(TimeSpan.FromMilliseconds(time * MS_IN_SEC), () =>
                {
                    // Report mode mutes the logger so only the report reaches the console.
                    if (printGenReport)
                        Logger.Instance.CurrentLevel = Logger.MUTE;
                    RedevLanguageGrammarGenerator.GeneratorCFG generatedCfg = null;
                    // A grammar given with -gl is parsed as given; otherwise one is generated from
                    // gci or from the seven counts.
                    if (inputRulesNonParsed == null)
                    {
                        RedevLanguageGrammarGenerator languageGrammarGenerator;

                        if (gci != 0)
                        {
                            languageGrammarGenerator = new RedevLanguageGrammarGenerator(gci, grammarGenPath);
                        } else
                        {
                            languageGrammarGenerator = new RedevLanguageGrammarGenerator(branchProds, parenthesisWithProds, parenthesisWithoutProds, iterativeProds,
                           nTermSymbols, tSymbols, grammarGenPath);
                            // Only the seven-count form is validated; on failure the block returns
                            // early and nothing is generated or saved.
                            bool isOk = languageGrammarGenerator.areParamsOk();
                            if (!isOk)
                            {
                                Console.WriteLine("Cannot create gramar using those params!");
                                return;
                            }
                        }
                        languageGrammarGenerator.generateLanguage();

                        generatedCfg = languageGrammarGenerator.mCFG;
                    }
                    else
                    {
                        generatedCfg = RedevLanguageGrammarGenerator.parseStringToCfg(inputRulesNonParsed);
                    }

                    List<GeneratorTestData> generatedTestsetDatas = new List<GeneratorTestData>();

                    // generate minimal positive testset
                    if (genMinPosTestset)
                    {
                        // Each attempt uses a fresh generator; an attempt that throws or returns
                        // null is discarded and retried, so if none succeeds only the time limit
                        // ends the loop.
                        while (!hasToEnd)
                        {
                            LanguageTestSetGenerator languageTestSetGenerator = new LanguageTestSetGenerator(generatedCfg, true);
                            GeneratorTestData generatedTestSet = null;
                            try
                            {
                                generatedTestSet = languageTestSetGenerator.generateTestSet();
                                if (generatedTestSet != null)
                                {
                                    generatedTestsetDatas.Add(generatedTestSet);
                                    break;
                                }

                            }
                            catch (Exception)
                            {

                            }
                        }
                    }

                    //generate GenRGens positive testset
                    if (genRGens)
                    {
                        GenRGensWrapper genRGensWrapper = new GenRGensWrapper(generatedCfg);
                        TestData genRGensTestsetData = genRGensWrapper.generateTestSet(genRGenSExamples, genRGenSLength);

                        if (genRGensTestsetData != null)
                        {
                            GeneratorTestData generatedGenRGensTestDataset = new GeneratorTestData();
                            // The wrapper's examples are copied into a GeneratorTestData tagged
                            // POSITIVE_GENRGENS, so the save step below picks its file name.
                            generatedGenRGensTestDataset.getTestData().AddRange(genRGensTestsetData.getTestData());
                            generatedGenRGensTestDataset.MSetType = GeneratorTestData.SetType.POSITIVE_GENRGENS;
                            generatedTestsetDatas.Add(generatedGenRGensTestDataset);
                        }
                    }


                    // The negative generators and the report work from the CNF form, while saving
                    // test sets uses the grammar before conversion.
                    CNFConverter cNFConverter = new CNFConverter(generatedCfg);
                    RedevLanguageGrammarGenerator.GeneratorCFG cnfGrammar = cNFConverter.convert();
                    // save cnf file always, when generating lang
                    RedevLanguageSaveManager saveGrammar = new RedevLanguageSaveManager(cnfGrammar);
                    saveGrammar.saveCFGFile(grammarGenPath, CFG_FILENAME);

                    if (negativeNo > 0)
                    {
                        NegativeTestSetGenerator negativeTestSetGenerator = new NegativeTestSetGenerator(cnfGrammar);
                        generatedTestsetDatas.Add(negativeTestSetGenerator.generateNegativeTestSet(negativeNo, negativeMin, negativeMax));
                    }

                    if (levenNo > 0)
                    {
                        NegativeLevensteinTestSetGenerator negativeLevensteinTestSetGenerator = new NegativeLevensteinTestSetGenerator(cnfGrammar);
                        // Runs after the positive and plain negative sets are added and receives
                        // that list, so its input depends on which of those were requested.
                        generatedTestsetDatas.Add(negativeLevensteinTestSetGenerator.generateNegativeTestSet(levenNo, levenDistance, generatedTestsetDatas));
                    }

                    if (printGenReport)
                    {
                        double omphalosIndicator = new OmphalosIndicator(cnfGrammar).getOmphalosIndicator();
                        // The same random id names the saved HTML file and is appended to the
                        // reference prefix inside the report.
                        String saveFileId = FileUtils.getDateRandFileComponent();
                        VisGenerator visGenerator = new VisGenerator();
                        string report = visGenerator.getGenerationReport(generatedCfg, cnfGrammar, omphalosIndicator, generatedTestsetDatas, REPORT_URL_PREFIX + saveFileId);
                        FileUtils.createDict(SAVE_DIR);
                        FileUtils.saveToFile(SAVE_DIR + "/" + saveFileId + SAVED_GEN_EXT, report);
                        Console.WriteLine(report);
                    }
                    else
                    {
                        // save testsets depending on type                   
                        RedevLanguageSaveManager saveManager = new RedevLanguageSaveManager(generatedCfg);
                        // POSITIVE sets are numbered in list order; the minimal, GenRGens and
                        // negative types each have a fixed file name.
                        int posCount = 1;
                        for (int i = 0; i < generatedTestsetDatas.Count; i++)
                        {
                            GeneratorTestData testSetData = generatedTestsetDatas[i];
                            string filename = null;
                            if (testSetData.MSetType == GeneratorTestData.SetType.POSITIVE_MINIMAL)
                                filename = POSITIVE_MIN_FILENAME;
                            else if (testSetData.MSetType == GeneratorTestData.SetType.POSITIVE_GENRGENS)
                                filename = POSITIVE_GENRGENS_FILENAME;
                            else if (testSetData.MSetType == GeneratorTestData.SetType.NEGATIVE)
                                filename = NEGATIVE_FILENAME;
                            else if (testSetData.MSetType == GeneratorTestData.SetType.NEGATIVE_LEVENSTEIN)
                                filename = NEGATIVE_LEVENSTEIN_FILENAME;
                            else if (testSetData.MSetType == GeneratorTestData.SetType.POSITIVE)
                            {
                                filename = POSITIVE_FILENAME.Replace("{no}", posCount.ToString());
                                posCount++;
                            }

                            // Every set is written into the folder given with -g or -gl.
                            saveManager.saveTestsetFile(grammarGenPath, filename, testSetData);
                        }
                    }


                    return;
                } );

                // On timeout the process prints "timeout" and exits with code 0, which also ends
                // the still-running generation task.
                if (!tasksEnded)
                {
                    hasToEnd = true;
                    Console.WriteLine("timeout");
                    System.Environment.Exit(0);
                }

            }
            else
            {
                // adding sub learning sets
                
                Settings settings = settingsPath != null ? Settings.loadFromXml(settingsPath) : new Settings();
                // -a picks the learner: no -a, "GCS" or any unknown name give GCS, while "sGCS"
                // and "fGCS" select the others.
                global::GCS.GCS.GCSBase simulator = null;
                if (selectedAlg == null)
                    simulator = new global::GCS.GCS.GCS(settings);
                else
                    switch (selectedAlg)
                    {
                        case ALG_SGCS:
                            simulator = new sGCS.sGCS(settings);
                            break;
                        case ALG_FGCS:
                            simulator = new fGCS.FGCS(settings);
                            break;
                        case ALG_GCS:
                        default:
                            simulator = new global::GCS.GCS.GCS(settings);
                            break;
                    }
                this.gcsController = new GCSController(simulator);
                // refresh is empty, so the subscription and the direct call only register the
                // handler.
                this.gcsController.OnChanged += new ChangedEventHandler(this.refresh);
                this.refresh(gcsController);
                // Each -p name is a public field of the settings object (handleParameter skipped
                // any other); the text is converted to the field's type.
                foreach (String key in settingsParams.Keys)
                {
                    // Names were checked against the settings fields in handleParameter.
                    // Convert.ChangeType turns the text into the field's type, e.g. "0.5" for a
                    // double field; text that does not convert throws here.
                    FieldInfo fi = gcsController.getSettings().GetType().GetField(key);
                    fi.SetValue(gcsController.getSettings(), Convert.ChangeType(settingsParams[key], fi.FieldType));
                }
                // Applied after all -p fields are written so the learner works with the overridden
                // values.
                gcsController.getGCS().updateWorkingSettings();
                // load the learning sets
                gcsController.getGCS().getGrammar().clearGrammar();
                List<TestData> datasets = new List<TestData>();
                // Each input set is used twice: merged into one data set for symbol extraction and
                // the default test set, and kept separately for per-set learning.
                LocalMergedTestData mergedData = new LocalMergedTestData();
                foreach (var set in inputSets)
                {
                    AbbadingoFormatDBLoader loader = new AbbadingoFormatDBLoader(set);
                    mergedData.getTestData().AddRange(loader.getTestData());
                    datasets.Add(loader);
                }
                this.gcsController.getGCS().setTestData(mergedData);
                // Reads the test data set just above, so it must follow setTestData(mergedData);
                // the terminal symbols then cover every input set.
                obtainSymbolsFromDataset();
                this.gcsController.getGCS().resetGrammar();
             
                // Sets are learned in -i order; each produces a result named after its data set
                // and a visualisation report whose path is kept for copying.
                foreach (var data in datasets)
                {
                    this.gcsController.getGCS().setTestData(data);
                    Result result = this.gcsController.getGCS().process(true);
                    VisGenerator visGenerator = new VisGenerator();
                    result.LearningSetName = this.gcsController.getGCS().getTestData().getName();
                    String report = visGenerator.saveViz(this.gcsController.getGCS().GetType(), result);
                    resultsList.Add(result);

                    reports.Add(report);
                }
               
                TestData testSetToRun = null;
                // Without -t the benchmark runs on the merged learning data, and the CSV records
                // "Learning Set".
                if(testSet != null)
                    testSetToRun = new AbbadingoFormatDBLoader(testSet);
                else
                    testSetToRun = mergedData;
                this.gcsController.getGCS().setTestData(testSetToRun);
                finalResults = this.gcsController.getGCS().benchmarkRun();
                // If the output folder or either subfolder cannot be created, the run stops here
                // and no reports, grammar or CSV row are written.
                if (!FileUtils.createDict(outputDict))
                    return;
                if (!FileUtils.createDict(outputDict + "/" + REPORTS_DICT ))
                    return;
                if (!FileUtils.createDict(outputDict + "/" + GRAMMARS_DICT))
                    return;
                foreach (var report in reports)
                    FileUtils.copyFile(report, outputDict + "/" + REPORTS_DICT + "/"
                        + Path.GetFileName(report));

                // Support folders are copied from a path relative to the working directory so the
                // copied reports find their scripts, charts, styles and fonts.
                FileUtils.directoryCopy("../../Reports/js/", outputDict + "/" + REPORTS_DICT + "/js/", true);
                FileUtils.directoryCopy("../../Reports/amcharts/", outputDict + "/" + REPORTS_DICT + "/amcharts/", true);
                FileUtils.directoryCopy("../../Reports/css/", outputDict + "/" + REPORTS_DICT + "/css/", true);
                FileUtils.directoryCopy("../../Reports/fonts/", outputDict + "/" + REPORTS_DICT + "/fonts/", true);
                // The date-and-random component keeps each run's grammar file distinct.
                grammarFileName = outputDict + "/" + GRAMMARS_DICT + "/" + "gmr" + FileUtils.getDateRandFileComponent() + ".gcs";
                saveGrammarToFile(grammarFileName);
                String csvPath = outputDict + "/resuls.csv";
                // The header is written only when the CSV is new, so repeated runs into the same
                // folder append rows under one header.
                if (!File.Exists(csvPath))
                    addRecordToFile(getTitleCSVLine(), csvPath);
                addRecordToFile(getStringForCSV(), csvPath);
                
            }
        }

        private string getTitleCSVLine()
        {
            // Semicolon-separated, sixteen columns in the order getStringForCSV writes them.
            return "Algoritm; Settings; Special Parameters; Inputs; Test Set; TruePositive; TrueNegative; FalsePositive; FalseNegative," +
                "; Sensitivity; Specificity; F1; Precision; Fitness; Grammar; Reports";
        }

        private string getStringForCSV()
        {
            string csvLine = "";
            string settingsToWrite = "";
            string inputSetsToWrite = "";
            string reportsToWrite = "";
            string testSetToWrite = "";
            // Input and report file names are joined with commas without folders, and -p pairs as
            // "name=value" separated by ", ", so each list stays within one semicolon column.
            for (int i = 0; i < inputSets.Count; i++)
            {
                inputSetsToWrite += Path.GetFileName(inputSets[i]);
                if(i < inputSets.Count - 1)
                    inputSetsToWrite += ",";
            }
            for (int i = 0; i < reports.Count; i++)
            {
                reportsToWrite += Path.GetFileName(reports[i]);
                if (i < reports.Count - 1)
                    reportsToWrite += ",";
            }
            foreach (String key in settingsParams.Keys)
            {
                if (settingsToWrite.Length > 0)
                    settingsToWrite += ", ";
                settingsToWrite = settingsToWrite + key + "=" + settingsParams[key];
            }
       
            // These assignments overwrite the fields, so after this call settingsPath holds only a
            // file name or "Default".
            selectedAlg = selectedAlg != null ? selectedAlg : ALG_GCS;
            settingsPath = settingsPath != null ? Path.GetFileName(settingsPath) : "Default";
            testSetToWrite = testSet != null ? Path.GetFileName(testSet) : "Learning Set";

            // Needs finalResults from benchmarkRun, so this is called only after runSim's learning
            // branch has benchmarked.
            csvLine += selectedAlg + ";" + settingsPath + ";"
                + settingsToWrite + ";" + inputSetsToWrite + ";" + testSetToWrite + ";" +
                finalResults.truePositive + ";" + finalResults.trueNegative + ";" +
                finalResults.falsePositive + ";" + finalResults.falseNegative + ";" +
                finalResults.sensitivity + ";" + finalResults.specificity +";" + finalResults.f1 + ";" + finalResults.precision + ";" + finalResults.fitness;
           
            csvLine += ";" + grammarFileName + ";" + reportsToWrite;
   
            return csvLine;
        }

        private void addRecordToFile(string record, string file)
        {
            // Opens in append mode, creating the file if it does not exist.
            using (StreamWriter sw = new StreamWriter(file, true))
            {
                sw.WriteLine(record);
            }
        }

        private void saveGrammarToFile(string savefile)
        {
            // Saves the learner's current grammar, i.e. its state after benchmarking.
            GCSSaveManager manager = new GCSSaveManager(gcsController.getGCS());
            manager.saveToFile(savefile);
        }

        private void obtainSymbolsFromDataset()
        {
            // Works on the learner's current test data; grammarModified then notifies the
            // controller of the change.
            this.gcsController.getGCS().getGrammar().generateTerminalSymbolsFromDataSet(this.gcsController.getGCS().getTestData());
            this.gcsController.grammarModified();
            
        }

        /// <summary>
        /// Handler for the controller's OnChanged event; it does nothing.
        /// </summary>
        public void refresh(GCSController gcsController)
        {
            
        }
    }
}
