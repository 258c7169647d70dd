using GCS.GCSBase.Helpers;
using GCS.InputData;
using static GCS.Generator.RedevLanguageGrammarGenerator;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GCS.Generator
{
    /**
	 * The GenRGenS generator.
	 * 
	 */
    public class GenRGensWrapper
    {
        /// <summary>
        /// The start symbol is always written under this name, whatever its char is.
        /// </summary>
        public const string START_WORD = "START_WORD";

        public const string EXE_APP = "java";
        /// <summary>
        /// Sets the parameters for GenRGenS.
        /// 
        /// Parameters are:
        /// size: number of terminals (e.g. "variables")
        /// nb: number of examples to be generated
        /// gramar name (filename in GenRGenS format)
        /// </summary>
        public const string EXE_PARAMS = " -cp ./GenRGenS2.1-bin.jar GenRGenS.GenRGenS -size {0} -nb {1} {2}";

        private GeneratorCFG mCFG;

        public GenRGensWrapper(GeneratorCFG cfg)
        {
            mCFG = cfg;
        }

        /// <summary>
        /// Generates a test set for the grammar.
        /// </summary>
        /// <param name="examples">number of examples to be generated</param>
        /// <param name="length">length of words</param>
        /// <returns>Returns a test set for the current grammar</returns>
        public TestData generateTestSet(int examples, int length)
        {
            FileUtils.createDict("tmp");
            // The date/random component gives each call its own description file under tmp.
            string filename = "./tmp/" + FileUtils.getDateRandFileComponent();
            saveDescriptionFile(filename);
            TestData generatedSet = new LocalMergedTestData();
            // Runs the generator once for each word length from 1 to length, and appends every
            // result to one collection.
            for (int i = 1; i <= length; i++)
            {
                TestData singleCall = loadGeneratedGrammar(filename, runGenRGenS(examples, i, filename));
                generatedSet.getTestData().AddRange(singleCall.getTestData());
            }
            cleanUp(filename);
            // Collapses examples that are equal under TestExample equality, so each distinct word
            // is kept once.
            elliminateMultiple(generatedSet);
            return generatedSet; // we have only one grammar so there is no need to 'fit'
        }

        private void elliminateMultiple(TestData testSet)
        {
            var examples = new HashSet<TestExample>();
            testSet.getTestData().ForEach(example => examples.Add(example));
            testSet.getTestData().Clear();
            testSet.getTestData().AddRange(examples);
        }

        /// <summary>
        /// Saves GenRGenS input grammar to a file.
        /// </summary>
        /// <param name="filename">name of the file to save the grammar to</param>
        private void saveDescriptionFile(string filename)
        {
            using (StreamWriter file = System.IO.File.CreateText(filename))
            { // save the grammar contained in the specific domain grammar
                // Header lines of the GenRGenS grammar description format.
                file.WriteLine("TYPE = GRAMMAR");
                file.WriteLine("SYMBOLS = WORDS");
                file.WriteLine("START = " + START_WORD);
                file.WriteLine("RULES =");
                foreach (var rule in mCFG.rules)
                {
                    string ruleStr = getWordForSymbol(rule.getLeftSymbol()) + " -> ";
                    for (int i = 0; i < rule.getRightSymbols().Count; i++)
                    {
                        // Every symbol is followed by a space. For example, a rule gives "S -> a S
                        // b ;", and an empty right side gives "S -> ;".
                        ruleStr += getWordForSymbol(rule.getRightSymbols()[i]) + " ";
                    }
                    ruleStr += ";";
                    file.WriteLine(ruleStr);
                }
                file.Close();
            }
        }

        /// <summary>
        /// Transforms symbols to words.
        /// </summary>
        private string getWordForSymbol(GeneratorSymbol symbol)
        {
            if (symbol.isStart())
                return START_WORD;
            return symbol.ToString();
        }

        /// <summary>
        /// Executes GenRGenS to create a set of words and returns its output.
        /// </summary>
        /// <param name="examples">number of examples to be generated</param>
        /// <param name="length">length of words</param>
        /// <param name="filename">name of the grammar file</param>
		private string runGenRGenS(int examples, int length, string filename)
        {
            // Blocks until the java process exits. The returned output is what GenRGenSLoader
            // parses.
            return FileUtils.executeSynchronously(EXE_APP,
                    String.Format(EXE_PARAMS, length, examples, filename));
        }

        /// <summary>
        /// Loads a grammar into grammar list from the specified file.
        /// </summary>
        /// <param name="filename">name of the file</param>
        private TestData loadGeneratedGrammar(string filename, string loadedFile)
        {
            return new GenRGenSLoader(filename, loadedFile);
        }

        /// <summary>
        /// Removes all the files created during execution of GenRGenS (
        /// description files and language files).
        /// </summary>
        /// <param name="filename">name of the generated file (to get name of languages and symbol definitions).</param>
        private void cleanUp(string filename)
        {
            FileUtils.deleteFile(filename);
        }
    }
}
