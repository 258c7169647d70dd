/*
 * Writes a generated grammar, taken from the LanguageGrammarGenerator given to the constructor,
 * into a text file inside a folder named after the language. saveCFGFile first makes sure that
 * folder exists through createDict and writes nothing if that fails. Otherwise it writes every
 * terminal, then every nonterminal, each with its achievable and productive flags and coefficient,
 * then one printed line per rule.
 */
using GCS.InputData;
using GCS.Visualisation;
using System;
using System.IO;


namespace GCS.Generator
{
    public class LanguageSaveManager
    {
        private LanguageGrammarGenerator mLanguageGenerator;

        /**
         * Constructor
         */
        public LanguageSaveManager(LanguageGrammarGenerator languageGenerator)
        {
            this.mLanguageGenerator = languageGenerator;
        }

        /**
         * Method saving generated GCS Grammar Description
         */
        public void saveGCSFile(string filename)
        {
        }

        /**
         * Method saving generated CFG Grammar Description
         */
        public void saveCFGFile(string lang, string filename)
        {
            // The directory named by lang must exist before the writer opens lang/filename; when
            // it cannot be created the save is skipped, with only the console message from
            // createDict.
            if (!createDict(lang))
            {
                return;
            }
            // StreamWriter opened on a path replaces any existing file, and the using block closes
            // it even if a write throws.
            using (System.IO.StreamWriter file = new System.IO.StreamWriter(lang + "/" + filename))
            {
                foreach (var ts in mLanguageGenerator.TerminalSymbols)
                {
                    file.WriteLine(ts.Value.ToString() + " [achiv: " + ts.achievable.ToString() + "(" + ts.nonProductivityCoef + ") prod: " + ts.productive.ToString() + " (" + ts.nonProductivityCoef+")]");
                }
                foreach (var nts in mLanguageGenerator.NonTerminalSymbols)
                {
                    file.WriteLine(nts.Value.ToString() + " [achiv: " + nts.achievable.ToString() + "(" + nts.nonProductivityCoef + ") prod: " + nts.productive.ToString() + " (" + nts.nonProductivityCoef + ")]");
                }

                foreach (var rule in mLanguageGenerator.Rules)
                {
                    file.WriteLine(rule.printRule());
                }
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
                // The exception reaches only the console; callers learn of the failure solely
                // through the false result.
                Console.WriteLine("The process failed: {0}", e.ToString());
                return false;
            }
            return true;
        }
    }
}
