/*
 * Writes the grammar of the attached GCS to a text file and reads it back. The file holds one line
 * per symbol with the symbol's character, then one line per rule in the form produced by
 * saveToFileString. Loading reads symbol lines until the first line containing "->", then parses
 * every later line as a rule through the grammar's getRuleFromString, so symbols must come before
 * rules in the file.
 */
using GCS.GCSBase;
using GCS.General;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GCS.GCSBase
{
    public class GCSSaveManager
    {
        public global::GCS.GCS.GCSBase mGcs;

        public GCSSaveManager(global::GCS.GCS.GCSBase gcs)
        {
            this.mGcs = gcs;
        }

        public void saveToFile(string filename)
        {
            using (StreamWriter outputFile = new StreamWriter(filename))
            {
                // Covering and mutation may bring back a nonterminal that correctGrammar took out
                // of Symbols, so the symbols the rules use are written too.
                Grammar grammar = mGcs.getGrammar();
                foreach(Symbol symbol in grammar.Symbols.Union(grammar.Rules.SelectMany(rule => new[] { rule.Left, rule.Right1, rule.Right2 })).Where(symbol => symbol != null))
                {
                    outputFile.WriteLine(symbol.Value);
                }
                foreach(Rule rule in mGcs.getGrammar().Rules)
                {
                    outputFile.WriteLine(rule.saveToFileString());
                }
            }
        }

        public void loadFromFile(string filename)
        {
            string line = null;
            List<Symbol> symbols = new List<Symbol>();
            
            using StreamReader file = new StreamReader(filename);
            while ((line = file.ReadLine()) != null)
            {
                // A line without "->" is a symbol, and only its first character is kept. Its type
                // comes from that character: the start symbol constant gives the start type, a
                // lowercase letter gives a terminal, and anything else gives a nonterminal.
                if (!line.Contains("->"))
                {
                    char symbolChar = line[0];
                    SymbolType symbolType = SymbolType.stNonterminal;
                    if (symbolChar == Consts.START_SYMBOL)
                        symbolType = SymbolType.stStart;
                    else if (char.IsLower(symbolChar))
                        symbolType = SymbolType.stTerminal;
                    Symbol symbol = new Symbol(symbolChar, symbolType);
                    symbols.Add(symbol);
                } else
                {
                    // The first rule line ends the symbol section. It is parsed against the local
                    // list, so it does not need the symbols to be in the grammar yet.
                    this.mGcs.getGrammar().AddRule(this.mGcs.getGrammar().getRuleFromString(line, symbols));
                    break;
                }
            }

            foreach (Symbol symbol in symbols)
            {
                this.mGcs.getGrammar().AddSymbol(symbol);
            }

            // Continues on the same reader, starting after the first rule line.
            while ((line = file.ReadLine()) != null)
            {
                this.mGcs.getGrammar().AddRule(this.mGcs.getGrammar().getRuleFromString(line, symbols));
            }

            file.Close();
        }
    }
}
