/*
 * Writes a grammar held as a GeneratorCFG, given directly or taken from a
 * RedevLanguageGrammarGenerator, and test sets for it into files under a folder named after the
 * language. Both save methods first make sure the folder exists through createDict and write
 * nothing if that fails. saveCFGFile lists terminal values, then nonterminal values, then one
 * printed rule per line.
 */
using System;

using GCS.InputData;
using GCS.Visualisation;

using GeneratorCFG = GCS.Generator.RedevLanguageGrammarGenerator.GeneratorCFG;
using GCS.GCSBase.Helpers;

namespace GCS.Generator
{
    public class RedevLanguageSaveManager
    {
        private GeneratorCFG mCFG;

        /**
         * Constructor
         */
        public RedevLanguageSaveManager(RedevLanguageGrammarGenerator languageGenerator)
        {
            this.mCFG = languageGenerator.mCFG;
        }

        public RedevLanguageSaveManager(GeneratorCFG cfg)
        {
            this.mCFG = cfg;
        }

        /**
         * Method saving generated CFG Grammar Description
         */
        public void saveCFGFile(string lang, string filename)
        {
            if (!createDict(lang))
            {
                return;
            }
            // Opening a StreamWriter on a path replaces any existing file of that name.
            using (System.IO.StreamWriter file = new System.IO.StreamWriter(lang + "/" + filename))
            {
                foreach (var ts in mCFG.terminalSymbols)
                {
                    file.WriteLine(ts.Value);
                }
                foreach (var nts in mCFG.nonTerminalSymbols)
                {
                    file.WriteLine(nts.Value);
                }
                foreach (var rule in mCFG.rules)
                {
                    file.WriteLine(rule.printRule());
                }
            }
        }

        /**
         * Method saving generated TestSet
         */
        public void saveTestsetFile(string lang, string filename, TestData testSet)
        {
            if (!createDict(lang))
            {
                return;
            }
            using (System.IO.StreamWriter file = new System.IO.StreamWriter(lang + "/" + filename))
            {
                // The Abbadingo text may contain the two-character escapes backslash-r and
                // backslash-n; Replace turns each such pair into a real carriage return and line
                // feed before writing.
                file.Write(VisGenerator.testSetAsAbbadingo(mCFG, testSet).Replace("\\r\\n", "\r\n"));
            }
        }

        /**
         * Method creating directory if not exists
         */
        private bool createDict(string path)
        {
            try
            {
                // Determine whether the directory exists. 
                if (!System.IO.Directory.Exists(path))
                {
                    // Create the directory it does not exist. 
                    System.IO.Directory.CreateDirectory(path);
                }
            }
            catch (Exception e)
            {
                // Only the console sees the exception; callers get false and skip writing.
                Console.WriteLine("The process failed: {0}", e.ToString());
                return false;
            }
            return true;
        }
    }
}
