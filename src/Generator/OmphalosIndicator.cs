/*
 * Computes an indicator of grammar complexity. For every rule it searches for a terminal string
 * whose parse trees, as found by the GCS parser, all use that rule, then combines the string
 * lengths with the terminal count into a base-2 logarithm. getExampleForRule expands from the
 * start symbol through examineChildren. That method uses generateCombinations to form every way of
 * rewriting all symbols of a sentential form at once, and doAllExampleTreesContainRule to vet
 * finished strings. If any rule yields no string within its step budget, the indicator is NaN.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GCS.GCSBase;
using GCS.GCSBase.Helpers;

using GeneratorCFG = GCS.Generator.RedevLanguageGrammarGenerator.GeneratorCFG;
using GeneratorSymbol = GCS.Generator.RedevLanguageGrammarGenerator.GeneratorSymbol;
using GeneratorRule = GCS.Generator.RedevLanguageGrammarGenerator.GeneratorRule;

namespace GCS.Generator
{
    public class OmphalosIndicator
    {
        /// <summary>
        /// Number of attempts per rule; attempt i allows (i+1) times the rule count in recursion
        /// depth.
        /// </summary>
        private const int MAX_MULT = 2;

        private Dictionary<Symbol, List<GeneratorSymbol>> producedWords;

        private GeneratorCFG mCFG;

        /**
         * Main GCS
         */
        private GCS.GCS myGCS;

        public OmphalosIndicator(GeneratorCFG cfg)
        {
            this.mCFG = cfg;

            myGCS = new GCS.GCS(new global::GCS.GCSBase.Settings(), mCFG);
        }

        public double getOmphalosIndicator()
        {
            // Rebuilt on each call so that Dictionary.Add does not meet keys left from an earlier
            // call.
            producedWords = new Dictionary<Symbol, List<GeneratorSymbol>>();
            fillSymbolProducedWords();

            List<string> ruleExamples = mCFG.rules.Select(getExampleForRule).ToList();

            if (ruleExamples.Where(example => example == null).Count() > 0)
            {
                return double.NaN;
            }

            // With n = sum over rules of (2*length-2), plus 1, and t terminals, the result is
            // log2(n^3 + n*t); example lengths 2 and 3 give n = 7, and with t = 2 that is
            // log2(357), about 8.48.
            return Math.Log(Math.Pow(ruleExamples.Select(example => 2 * example.Length - 2).Aggregate((a, b) => a + b) + 1, 3) + (ruleExamples.Select(example => 2 * example.Length - 2).Aggregate((a, b) => a + b) + 1) * mCFG.terminalSymbols.Count, 2);
        }

        private void fillSymbolProducedWords()
        {
            foreach (var symbol in mCFG.nonTerminalSymbols)
            {
                producedWords.Add(symbol, LanguageTestSetGenerator.getProducedWordForSymbol(symbol, mCFG, true, LanguageTestSetGenerator.MAX_STEPS));
            }
        }

        private string getExampleForRule(GeneratorRule rule)
        {
            List<GeneratorSymbol> example = new List<GeneratorSymbol>();
            example.Add(mCFG.startSymbol);
            for (int i = 0; i < MAX_MULT; i++)
            {
                // Each attempt restarts from the start symbol with a larger depth budget, so a
                // success found within the smaller budget is returned first.
                List<GeneratorSymbol> exampleResult = examineChildren(example, rule, false, (i + 1) * mCFG.rules.Count);
                if (exampleResult != null)
                {
                    return Utils.generatorSymbolsListToString(exampleResult);
                }
            }
            return null; //if it is not possible to generate example string with the given rule within given number of steps, then return null
        }

        private List<GeneratorSymbol> examineChildren(List<GeneratorSymbol> example, GeneratorRule rule, bool ruleOccured, int stepsLeft)
        {
            // One list per position of example: each entry is a possible replacement plus a flag
            // telling whether the target rule has been applied on this derivation so far.
            List<List<Tuple<List<GeneratorSymbol>, bool>>> generatedWords = new List<List<Tuple<List<GeneratorSymbol>, bool>>>();
            for (int i = 0; i < example.Count; i++)
            {
                List<Tuple<List<GeneratorSymbol>, bool>> exampleDivined = new List<Tuple<List<GeneratorSymbol>, bool>>();
                if (example[i].isTerminal())
                {
                    List<GeneratorSymbol> list = new List<GeneratorSymbol>();
                    list.Add(example[i]);
                    exampleDivined.Add(new Tuple<List<GeneratorSymbol>, bool>(list, ruleOccured));
                }
                else
                {
                    List<GeneratorRule> rules = LanguageTestSetGenerator.getRulesWithLeft(mCFG.rules, example[i]);
                    // A nonterminal with no rules cannot be rewritten, so this whole sentential
                    // form is abandoned.
                    if (rules == null | rules.Count == 0)
                    {
                        return null;
                    }
                    foreach (var child in rules)
                    {
                        exampleDivined.Add(new Tuple<List<GeneratorSymbol>, bool>(child.getRightSymbols(), ruleOccured || child.Equals(rule)));
                    }
                }
                generatedWords.Add(exampleDivined);
            }

            var combinations = generateCombinations(generatedWords);

            // Only all-terminal strings whose derivation used the target rule are parsed; the flag
            // alone is not enough, since another derivation of the same string might avoid the
            // rule.
            var vetted = combinations.Where(combination => combination.Item2).Select(combination => combination.Item1).Where(combination => combination.Where(symbol => symbol.isNonterminal()).Count() == 0);
            
            foreach (List<GeneratorSymbol> testCombination in vetted)
            {
                if (doAllExampleTreesContainRule(testCombination, rule))
                {
                    return testCombination;
                }
            }

            // Expansion continues depth first from each form still holding a nonterminal and
            // returns the first success; stepsLeft bounds only the recursion depth, not the number
            // of branches.
            if (stepsLeft>0)
            {
                var unfinishedCombinations = combinations.Where(combination => combination.Item1.Where(symbol => symbol.isNonterminal()).Count() > 0).ToList();
                foreach (var combDesc in unfinishedCombinations)
                {
                    var childExample = examineChildren(combDesc.Item1, rule, combDesc.Item2, stepsLeft - 1);
                    if (childExample != null)
                    {
                        return childExample;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the cartesian product of the position lists, concatenating the chosen symbol
        /// lists in order and OR-ing their flags; sizes multiply, so lists of 2 and 3 alternatives
        /// give 6 combinations. A single list is returned as it is.
        /// </summary>
        public static List<Tuple<List<GeneratorSymbol>, bool>> generateCombinations(List<List<Tuple<List<GeneratorSymbol>, bool>>> remainingVariants)
        {
            if (remainingVariants.Count == 1)
            {
                return remainingVariants[0];
            }
            else
            {
                //take remaining lists after removing the first one
                List<List<Tuple<List<GeneratorSymbol>, bool>>> remaining = new List<List<Tuple<List<GeneratorSymbol>, bool>>>();
                remaining.AddRange(remainingVariants);
                remaining.RemoveAt(0);

                List<Tuple<List<GeneratorSymbol>, bool>> combinations = new List<Tuple<List<GeneratorSymbol>, bool>>();
                List<Tuple<List<GeneratorSymbol>, bool>> lowerForkCombinations = generateCombinations(remaining);
                foreach (Tuple<List<GeneratorSymbol>, bool> listForkItem in remainingVariants[0])
                {
                    foreach (Tuple<List<GeneratorSymbol>, bool> subCombination in lowerForkCombinations)
                    {
                        List<GeneratorSymbol> combinationItem = new List<GeneratorSymbol>();
                        bool ruleOccured = false;

                        combinationItem.AddRange(listForkItem.Item1);
                        ruleOccured = listForkItem.Item2;

                        combinationItem.AddRange(subCombination.Item1);
                        ruleOccured |= subCombination.Item2;


                        combinations.Add(new Tuple<List<GeneratorSymbol>, bool>(combinationItem, ruleOccured));
                    }
                }
                return combinations;
            }
        }

        /**
         * Verify, whether all example trees contain the particular rule 
         */
        private bool doAllExampleTreesContainRule(List<GeneratorSymbol> example, GeneratorRule rule)
        {
            // The string is parsed again by the GCS parser; a string that does not parse, or a
            // missing rules table, counts as failure.
            SingleExampleEvaluation see = myGCS.parseSingleExampleDetailed(new global::GCS.InputData.TestExample(Utils.generatorSymbolsListToString(example), false));
            if (!see.MParsed || see.RulesTable == null)
            {
                return false;
            }
            int lastRow = see.RulesTable.GetLength(0);
            // The walk starts at the cell in the last row and column 0, treated as the root, and
            // matches cell rules whose left side is the grammar's start symbol.
            return (rulesBelowContainRule(see.RulesTable, see.RulesTable[lastRow - 1, 0], myGCS.getGrammar().StartSymbol, rule));
        }

        /// <summary>
        /// True when every cell rule in crs with the given left symbol either is the target rule or
        /// has the target rule below at least one of its two children. A non-target rule without
        /// child coordinates fails. A cell with no matching rule counts as true.
        /// </summary>
        private bool rulesBelowContainRule(List<CellRule>[,] rulesTable, List<CellRule> crs, Symbol left, GeneratorRule rule)
        {
            List<CellRule> cellsWithMatchingLeft = findCellWithLeft(crs, left);
            foreach (var cr in cellsWithMatchingLeft)
            {
                if (rule.Equals(cr.Rule))
                {
                    continue;
                }
                if (cr.Cell1Coordinates == null || cr.Cell2Coordinates == null)
                {
                    return false;
                }
                if (!(rulesBelowContainRule(rulesTable, rulesTable[cr.Cell1Coordinates.X, cr.Cell1Coordinates.Y], cr.Rule.Right1, rule)
                    || rulesBelowContainRule(rulesTable, rulesTable[cr.Cell2Coordinates.X, cr.Cell2Coordinates.Y], cr.Rule.Right2, rule)))
                {
                    return false;
                }
            }
            return true;
        }

        private List<CellRule> findCellWithLeft(List<CellRule> crs, Symbol left)
        {
            return crs.Where(cr => cr.Rule.Left.Equals(left)).ToList();
        }
    }
}
