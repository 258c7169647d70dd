/*
 * Holds a grammar's symbols and rules together with the confusion counts from evaluating it on
 * examples, and derives fitness, sensitivity, precision, specificity and F1 from those counts.
 * Symbols are kept in an overall list plus a nonterminal list, which also holds the start symbol,
 * and a terminal list; rules live in a RulesContainer. InitGrammar builds the starting symbol set
 * and random rules, relying on subclasses to create the rules. The cleanup methods prune rules by
 * usage counts or by reachability, and setIteration passes the Iteration on to the container so
 * removals can be reported.
 */
using System;
using System.Linq;

using GCS.InputData;
using System.Collections.Generic;
using GCS.Visualisation;
using GCS.General;

namespace GCS.GCSBase
{
    [Serializable]
    public class Grammar
    {
        protected RulesContainer rulesContainer;
        protected List<Symbol> symbols;
        protected List<Symbol> nonterminalSymbols;
        protected List<Symbol> terminalSymbols; 
        protected Settings settings;

        private Iteration iteration;

        /// <summary>
        /// Counts of examples classified as true or false positives and negatives; ResetGrammar
        /// zeroes them and the metric methods divide them.
        /// </summary>
        protected int truePositive;
        protected int trueNegative;
        protected int falsePositive;
        protected int falseNegative;
   
        
        internal List<Symbol> NonterminalSymbols
        {
            get
            {
                return nonterminalSymbols;
            }

            set
            {
                nonterminalSymbols = value;
            }
        }

        public List<Symbol> TerminalSymbols
        {
            get
            {
                return terminalSymbols;
            }

            set
            {
                terminalSymbols = value;
            }
        }
        /// <summary>
        /// Searches only the nonterminal list and returns the first symbol whose isStart holds, or
        /// null when there is none.
        /// </summary>
        public Symbol StartSymbol
        {
            get
            {
                for (int i = 0; i < nonterminalSymbols.Count; i++)
                    if (nonterminalSymbols[i].isStart()) return nonterminalSymbols[i];

                return null;
            }
        }

        public List<Symbol> Symbols
        {
            get
            {
                return symbols;
            }

            set
            {
                symbols = value;
            }
        }

        public HashSet<Rule> Rules
        {
            get
            {
                return rulesContainer.Rules;
            }

            set
            {
                rulesContainer.Rules = value;
            }
        }

        public int TruePositive
        {
            get
            {
                return truePositive;
            }

            set
            {
                truePositive = value;
            }
        }

        public int TrueNegative
        {
            get
            {
                return trueNegative;
            }

            set
            {
                trueNegative = value;
            }
        }

        public int FalsePositive
        {
            get
            {
                return falsePositive;
            }

            set
            {
                falsePositive = value;
            }
        }

        public int FalseNegative
        {
            get
            {
                return falseNegative;
            }

            set
            {
                falseNegative = value;
            }
        }
        public void AddRule(Rule rule)
        {
            rulesContainer.addRule(rule);
        }

        public void AddSymbol(Symbol s)
        {
            // Only the overall list is checked for repeats; the typed list receives the symbol on
            // every call, and a start symbol goes to the nonterminal list.
            if (!symbols.Contains(s))
                symbols.Add(s);
            if (s.isNonterminal() || s.isStart())
            {
                nonterminalSymbols.Add(s);
            }
            else
            {
                terminalSymbols.Add(s);
            }
        }

        public RulesContainer RulesContainer
        {
            get
            {
                return rulesContainer;
            }

            set
            {
                rulesContainer = value;
            }
        }

        public Grammar(Settings settings)
        {
            rulesContainer = new RulesContainer(settings);
            setSettings(settings);
            symbols = new List<Symbol>();
            nonterminalSymbols = new List<Symbol>();
            terminalSymbols = new List<Symbol>();
        }

        public void setSettings(Settings settings)
        {
            this.settings = settings;
            rulesContainer.setSettings(settings);
        }

        public int symbolIdx(Symbol s)
        {
            // Compares by character, not by reference, and returns the position in the nonterminal
            // list, or -1 when the character is absent.
            for (int i = 0; i < nonterminalSymbols.Count; i++)
                if (s.Value == nonterminalSymbols[i].Value)
                    return i;

            return -1;
        }

        public Symbol charToSymbol(char c)
        {
            // Returns the first symbol in the overall list with the given character, or null.
            foreach(Symbol s in Symbols)
            {
                if (s.Value == c) return s;
            }
            return null;
        }

        public void setIteration(Iteration iter)
        {
            iteration = iter;
            this.RulesContainer.setIteration(iter);
        }

        public double getGrammarFitness(int allExamples)
        {
            // Accuracy over all examples: 40 true positives and 35 true negatives out of 100
            // examples give 0.75. An allExamples of zero makes this a floating-point division by
            // zero.
            return ((double)(truePositive + trueNegative)) / ((double)allExamples);
        }

        public double getSensitivity()
        {
            // Uses double division, so when both counts are zero the result is NaN rather than an
            // exception; the same holds for precision and specificity.
            return (double)truePositive / (double)(truePositive + falseNegative);
        }

        public double getPrecision()
        {
            return (double)truePositive / (double)(truePositive + falsePositive);
        }

        public double getSpecificity()
        {
            return (double)trueNegative / (double)(trueNegative + falsePositive);
        }

        public double getF1()
        {
            // Harmonic mean of sensitivity and precision: sensitivity 0.8 and precision 0.5 give 2
            // * 0.4 / 1.3 ≈ 0.615.
            return 2 * ((this.getSensitivity() * this.getPrecision()) / (this.getSensitivity() + this.getPrecision()));
        }

        public bool isGrammarPerfectlyFit(int allExamples)
        {
            // True only when every example was classified correctly; it compares integers, so no
            // rounding is involved.
            return truePositive + trueNegative == allExamples;
        }

        public virtual void adjustParameters()
        {
        }
        public void correctGrammarOld()
        {
            List<Rule> rulesToRemove = new List<Rule>();

            // Checks only nonterminal rules and drops a rule when no parse, valid or invalid, used
            // it.
            foreach (Rule rule in rulesContainer.NonTerminalRules)
                if ((rule.UsagesInInvalidParsing == 0) && (rule.UsagesInProperParsing == 0))
                    rulesToRemove.Add(rule);

            foreach (Rule rule in rulesToRemove)
            {
                rulesContainer.removeRule(rule);
            }
        }
        public void removeUnusedRulesAndSymbols()
        {
            HashSet<Rule> rulesToRemove = new HashSet<Rule>();

            // Applies the same zero-usage test to every rule, terminal rules included; the symbol
            // lists are not changed.
            foreach (Rule rule in Rules)
                if ((rule.UsagesInInvalidParsing == 0) && (rule.UsagesInProperParsing == 0))
                {
                    rulesToRemove.Add(rule);
                }

            foreach (Rule rule in rulesToRemove)
            {
                rulesContainer.removeRule(rule);
            }
        }

        public void removeBadRules()
        {
            // Rules are collected first and removed afterwards because removing from a HashSet
            // while enumerating it throws InvalidOperationException.
            List<Rule> rulesToRemove = new List<Rule>();
            // Stricter than removeUnusedRulesAndSymbols: a rule used only in invalid parsings is
            // removed too.
            foreach (Rule rule in this.RulesContainer.Rules)
                if (rule.UsagesInProperParsing == 0)
                {
                    rulesToRemove.Add(rule);
                }

            foreach (Rule rule in rulesToRemove)
            {
                // When an iteration is set, it is told about each removal before the rule leaves
                // the container.
                if (iteration != null) iteration.removeBadRule(rule);
                this.RulesContainer.removeRule(rule);
            }
        }

        //Consider bidirectional graph, where nodes are symbols and indexed edges are rules
        //1)Starting from terminal symbols, remove all rules and symbols to which there is no path
        //2)Starting from start symbol, remove all rules and symbols to which there is no path
        public void correctGrammar()
        {
            // Four working sets shared by both passes; they are cleared between the passes.
            HashSet<Symbol> symbolsInUsedRules = new HashSet<Symbol>();
            HashSet<Rule>   usedRules = new HashSet<Rule>();
            HashSet<Rule>   rulesToRemove = new HashSet<Rule>();
            HashSet<Symbol> symbolsToRemove = new HashSet<Symbol>();

            int symbolsLastCount, rulesLastCount;

            //1)
            //Select all terminal symbols, add them to symbolsInUsedRules
            foreach (Rule rule in Rules)
                if (rule.isTerminal())        
                {
                    // Seeds pass one with the left sides of terminal rules, which are the symbols
                    // that produce terminals directly.
                    symbolsInUsedRules.Add(rule.Left);
                    usedRules.Add(rule);
                }

            bool setsGrew;

            do
            {
                // The sets only grow, so equal counts before and after a round mean a fixed point.
                // The loop ends because the symbols and rules are finite.
                symbolsLastCount = symbolsInUsedRules.Count;   
                rulesLastCount = usedRules.Count;
                //Select all rules that contain at least one symbol from symbolsInUsedRules, 
                //add them to UsedRules
                foreach (Symbol s in symbolsInUsedRules)
                    foreach (Rule rule in Rules)
                        if ((rule.Right1 == s) || (rule.Right2 == s))
                        {
                            // Pass one works bottom-up: a rule is kept when one of its right
                            // symbols already derives terminals. For example, with the terminal
                            // rule A→a, a rule S→A B is kept, and then S and B join the set.
                            usedRules.Add(rule);
                        }

                //Select all symbols from selected rules, add them to symbolsInUserRules
                foreach (Rule rule in usedRules)
                    if (!rule.isTerminal())
                    {
                        symbolsInUsedRules.Add(rule.Left);
                        symbolsInUsedRules.Add(rule.Right1);
                        symbolsInUsedRules.Add(rule.Right2);
                    }

                setsGrew = ((symbolsInUsedRules.Count != symbolsLastCount) || (usedRules.Count != rulesLastCount));

            } while (setsGrew);


            //Remove all rules that are not selected as UsedRules
            foreach (Rule rule in Rules)
                if (!usedRules.Contains(rule))
                {
                    rulesToRemove.Add(rule);
                }

            // Only symbols whose isNonterminal holds are dropped, so terminals stay; the removal
            // touches Symbols alone.
            foreach (Symbol symbol in Symbols)
                if (!symbolsInUsedRules.Contains(symbol))
                    if (symbol.isNonterminal())
                        symbolsToRemove.Add(symbol);

            //Remove all unused Rules and Symbols
            foreach (Rule rule in rulesToRemove)
            {
                rulesContainer.removeRule(rule);
            }
            foreach (Symbol symbol in symbolsToRemove)
            {
                Symbols.Remove(symbol);
            }

            //Clear so that everything can be reused
            usedRules.Clear();
            symbolsInUsedRules.Clear();
            rulesToRemove.Clear();
            symbolsToRemove.Clear();

            //2)
            //Select all start symbols, add them to symbolsInUsedRules
            foreach (Rule rule in Rules)
                if (rule.isStart())
                {
                    // Pass two works top-down from rules whose isStart holds; a start rule's
                    // Right2 may be null, hence the check.
                    usedRules.Add(rule);
                    symbolsInUsedRules.Add(rule.Right1);
                    if (rule.Right2 != null)
                        symbolsInUsedRules.Add(rule.Right2);
                }

            do
            {
                symbolsLastCount = symbolsInUsedRules.Count;
                rulesLastCount = usedRules.Count;
                //Select all rules that contain at least one symbol from symbolsInUsedRules, 
                //add them to UsedRules
                foreach (Symbol s in symbolsInUsedRules)
                    foreach (Rule rule in Rules)
                        if (rule.Left == s)
                        {
                            // A rule is reached when its left side is reachable from the start.
                            // Terminal rules are kept this way but add no symbols.
                            usedRules.Add(rule);
                        }

                //Select all symbols from selected rules, add them to symbolsInUserRules
                foreach (Rule rule in usedRules)
                    if (!rule.isTerminal())
                    {
                        symbolsInUsedRules.Add(rule.Right1);
                        symbolsInUsedRules.Add(rule.Right2);
                    }

                setsGrew = ((symbolsInUsedRules.Count != symbolsLastCount) || (usedRules.Count != rulesLastCount));

            } while (setsGrew);

            //Remove all rules that are not selected as UsedRules
            foreach (Rule rule in Rules)
                if (!usedRules.Contains(rule))
                {
                    rulesToRemove.Add(rule);
                }

            // The start symbol is added by hand because pass two collects only right-hand symbols,
            // so otherwise it could be removed.
            symbolsInUsedRules.Add(StartSymbol);
            foreach (Symbol symbol in Symbols)
                if (!symbolsInUsedRules.Contains(symbol))
                    if (symbol.isNonterminal())
                        symbolsToRemove.Add(symbol);

            //Remove all unused Rules and Symbols
            foreach (Rule rule in rulesToRemove)
            {
                rulesContainer.removeRule(rule);
            }
            foreach (Symbol symbol in symbolsToRemove)
            {
                Symbols.Remove(symbol);
            }
        }        public void ResetGrammar()
        {
            // Clears only the confusion counts; symbols and rules stay.
            truePositive = 0;
            trueNegative = 0;
            falsePositive = 0;
            falseNegative = 0;
        }

        public void generateTerminalSymbolsFromDataSet(TestData data)
        {
            // Each character of each example sequence becomes a terminal symbol; repeats collapse
            // only as far as Symbol equality in the HashSet allows.
            HashSet<Symbol> terminals = new HashSet<Symbol>();
            foreach (TestExample te in data.getTestData())
            {
                string sequence = te.Sequence;
                for(int i = 0; i < sequence.Length; i++)
                {
                    char c = sequence[i];
                    terminals.Add(new Symbol(c, SymbolType.stTerminal));
                }   
            }

            symbols.AddRange(terminals);
            terminalSymbols.AddRange(terminals);
        }

        public void resetGrammarSymbolsAndRules()
        {
            // Removes nonterminals, the start symbol included, from the overall list while keeping
            // terminal symbols, so a later InitGrammar can reuse them.
            foreach (Symbol symbol in nonterminalSymbols)
            {
                symbols.Remove(symbol);
            }
            nonterminalSymbols.Clear();
            
            rulesContainer.clearRules();
        }

        public void clearGrammar()
        {
            // Unlike resetGrammarSymbolsAndRules, this also drops terminal symbols.
            nonterminalSymbols.Clear();
            symbols.Clear();
            terminalSymbols.Clear();
            rulesContainer.clearRules();
        }

        public bool isGrammarEmpty()
        {
            return symbols.Count == 0 && rulesContainer.Rules.Count == 0;
        }

        public virtual void InitGrammar(TestData data)
        {
            // Clears nonterminals and rules first, so calling InitGrammar again starts over
            // without a second start symbol.
            resetGrammarSymbolsAndRules();

            //Only if terminal sumols are not loded by dictionary, symbols from dataset are added
            if (terminalSymbols.Count == 0) 
                generateTerminalSymbolsFromDataSet(data);

            //Add start symbol
            Symbol startSymbol = new Symbol(Consts.START_SYMBOL, SymbolType.stStart);
            nonterminalSymbols.Add(startSymbol);
            symbols.Add(startSymbol);

            //Add nonterminal symbols
            char nonTerminalChar = 'A';
            // The start symbol counts toward nonTerminalSymbolsNumber, so the default of 19 gives
            // the start symbol plus 18 symbols 'A' through 'R'. Characters simply increase, so
            // counts above 27 go past 'Z'.
            for (int i = 0; i < settings.nonTerminalSymbolsNumber-1; i++)
            {
                Symbol nonTerminalSymbol = new Symbol(nonTerminalChar, SymbolType.stNonterminal);
                nonterminalSymbols.Add(nonTerminalSymbol);
                symbols.Add(nonTerminalSymbol);
                nonTerminalChar++;
            }

            if(settings.initializeWithRandomRules)
            {
                //Add rules Nonterminal -> Nonterminal Nonterminal 
                
                for (int i = 0; i < settings.nonTerminalProductionsNumber; i++)
                {
                    Rule rule = null;
                    // Redraws until the rule is non-null and not already present. The loop
                    // therefore ends only when getRuleRandNonTerminalRule is overridden to return
                    // rules and enough distinct combinations remain; with 19 nonterminals there
                    // are 19³ = 6859 combinations for the default 40 rules.
                    while (rule == null || rulesContainer.doesRuleExist(rule))
                    {
                        rule = getRuleRandNonTerminalRule(
                        nonterminalSymbols[Helpers.Utils.randomInteger(nonterminalSymbols.Count)],
                        nonterminalSymbols[Helpers.Utils.randomInteger(nonterminalSymbols.Count)],
                        nonterminalSymbols[Helpers.Utils.randomInteger(nonterminalSymbols.Count)]);
                    }

                    rulesContainer.addRule(rule);
                }
            }
        }
        /// <summary>
        /// Returns null here; subclasses build the concrete rule type.
        /// </summary>
        protected virtual Rule getRuleRandNonTerminalRule(Symbol left, Symbol right1, Symbol right2)
        {
            return null;
        }

        /// <summary>
        /// Returns null here; the loader passes its parsed symbols so subclasses can resolve
        /// characters against them.
        /// </summary>
        public virtual Rule getRuleFromString(string ruleString, List<Symbol> symbols)
        {
            return null;
        }

    }
}
