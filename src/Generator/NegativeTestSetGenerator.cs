/*
 * Builds a negative test set: random strings over the grammar's terminal symbols that the GCS
 * parser rejects. Candidates are drawn one at a time, parsed, and kept in a set until the
 * requested count is reached. The set is then wrapped as test data marked negative.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static GCS.Generator.RedevLanguageGrammarGenerator;
using GCS.InputData;
using GCS.GCSBase.Helpers;

namespace GCS.Generator
{
    public class NegativeTestSetGenerator
    {
        private GeneratorCFG mCFG;
        private GeneratorCFG convertedToCNF;  // converted to CNF
        private char lastNonTerminalSymbol;
        private global::GCS.GCS.GCS myGCS;

        public NegativeTestSetGenerator(GeneratorCFG cfg)
        {
            mCFG = cfg;            
            // The parser is built once, with default settings and the same grammar, and reused for
            // every candidate check.
            myGCS = new global::GCS.GCS.GCS(new global::GCS.GCSBase.Settings(), mCFG);
        }

        public GeneratorTestData generateNegativeTestSet(int examples, int minLength, int maxLength)
        {
            HashSet<TestExample> examplesSet = new HashSet<TestExample>();
            // This has no attempt limit, so it keeps drawing until enough rejected strings are
            // collected.
            while (examplesSet.Count < examples)
            {
                TestExample te = generateExample(minLength, maxLength);
                if (!isLanguageExample(te))
                {
                    examplesSet.Add(te);
                }
            }
            GeneratorTestData gtd = new GeneratorTestData();
            gtd.getTestData().AddRange(examplesSet);
            gtd.MSetType = GeneratorTestData.SetType.NEGATIVE;
            return gtd;
        }


        private TestExample generateExample(int minLength, int maxLength)
        {
            // With minLength 3 and maxLength 5 this is randomInteger(3) + 3.
            int length = Utils.randomInteger(maxLength - minLength + 1) + minLength;
            var sb = new StringBuilder();
            for (int i = 0; i < length; i++)
            {
                // Each position is an independent pick from the terminal symbols.
                sb.Append(mCFG.terminalSymbols[Utils.randomInteger(mCFG.terminalSymbols.Count)]);
            }
            return new TestExample(sb.ToString(), false);
        }
        /// <summary>
        /// uses the GCS core to parse the example
        /// </summary>
        private bool isLanguageExample(TestExample te)
        {

            return myGCS.parseSingleExample(te);   
        }

    } // end class 
} // end namespace
