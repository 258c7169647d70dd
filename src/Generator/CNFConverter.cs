using static GCS.Generator.RedevLanguageGrammarGenerator;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GCS.Generator
{
    /// <summary>
    /// Works on a copy of the given grammar and applies the steps TERM, BIN, DEL and UNIT in that
    /// fixed order. New non-terminals are named with consecutive chars that are not already used.
    /// </summary>
    public class CNFConverter
    {
        private GeneratorCFG mCFG;
        private const char NEW_START_SYMBOL = '@';

        private GeneratorCFG convertedToCNF;
        private char lastNonTerminalSymbol;

        public CNFConverter(GeneratorCFG cfg)
        {
            this.mCFG = cfg;
        }

        /// <summary>
        /// Main method initiating the conversion process.
        /// </summary>
        /// <returns></returns>
        public GeneratorCFG convert()
        {
            // Resets the naming counter, so every call to convert starts looking for free names at
            // 'A'.
            init();
            copyGrammar(); // copy grammar and work on new copy
            // TERM runs before BIN, so BIN only splits right-hand sides that already consist of
            // non-terminals. DEL runs after BIN, so each rule has at most two symbols and yields
            // at most three shortened variants. UNIT runs last because DEL can create unit rules;
            // for example, A -> B C with C nullable gives A -> B.
            applyTerm();
            applyBin();
            applyDel();
            applyUnit();
            removeDuplicates();
            return convertedToCNF;
        }

        /// <summary>
        /// Initializes the helper fields.
        /// </summary>
        private void init()
        {
            this.lastNonTerminalSymbol = 'A';
        }

        /// <summary>
        /// Copies the original grammar so conversion does not work on the original data. 
        /// </summary>
		private void copyGrammar()
        {
            convertedToCNF = new GeneratorCFG();

            // AddRange copies the symbol references into the new grammar, not the symbols
            // themselves.
            convertedToCNF.nonTerminalSymbols.AddRange(mCFG.nonTerminalSymbols);
            convertedToCNF.terminalSymbols.AddRange(mCFG.terminalSymbols);
            convertedToCNF.rules = new List<GeneratorRule>();
            foreach (var rule in mCFG.rules)
                convertedToCNF.rules.Add(new GenericRule(rule)); // new rule
            convertedToCNF.startSymbol = mCFG.startSymbol;
        }

        /// <summary>
        /// Applies start to the grammar.
        /// </summary>
        private void applyStart()
        {
            GeneratorSymbol newSymbol = generateNewNonTerminal();
            newSymbol.Value = NEW_START_SYMBOL;
            newSymbol.Type = SymbolType.stStart;
            convertedToCNF.rules.Add(new GenericRule(newSymbol,
                    convertedToCNF.startSymbol));

            convertedToCNF.startSymbol = newSymbol;
            convertedToCNF.nonTerminalSymbols.Add(newSymbol);
        }

        /// <summary>
        /// Remove terminals from rules by introducing new rules that replace terminal in a rule.
        /// </summary>
        private void applyTerm()
        {
            // Maps a terminal to a non-terminal X whose only rule is X -> t, so that rule is
            // reused instead of adding a new one. The first matching rule wins. For example, with
            // A -> a, the rule B -> a b becomes B -> A b'. An X with other rules too derives more
            // than t, so it is not reused.
            var ntOfTerminal = new Dictionary<GeneratorSymbol, GeneratorSymbol>();

            // Collect all rules with a single terminal on the right hand
            foreach (var rule in convertedToCNF.rules)
            {
                if (rule.getRightSymbols().Count == 1
                            && rule.getRightSymbols()[0].isTerminal()
                            && !ntOfTerminal.ContainsKey(rule.getRightSymbols()[0])
                            && convertedToCNF.rules.Count(other => other.getLeftSymbol().Equals(rule.getLeftSymbol())) == 1
                        ) // single terminal on the right hand
                    ntOfTerminal[rule.getRightSymbols()[0]] = rule.getLeftSymbol(); // add to collection
            }

            var newRules = new List<GeneratorRule>();
            foreach (var rule in convertedToCNF.rules)
            {
                var symbols = rule.getRightSymbols();
                // Rules with a single terminal, such as A -> a, are already valid in CNF and are
                // left unchanged.
                if (symbols.Count <= 1)
                    continue; // only rules with more than one symbol on the right hand processed 
                for (int i = 0; i < symbols.Count; i++)
                {
                    var symbol = symbols[i];
                    if (symbol.isTerminal())
                    {
                        GeneratorSymbol nt = null;
                        if (ntOfTerminal.ContainsKey(symbol))
                            nt = ntOfTerminal[symbol]; // if a rule already exists with this non terminal on the left hand
                        if (nt == null)
                        {
                            // if there isn't rule ready created
                            nt = generateNewNonTerminalAndAdd();// add a new non terminal
                            newRules.Add(new GenericRule(nt, symbol)); // add a new rule NT -> symbol
                            ntOfTerminal[symbol] = nt; // add the new non terminal to the collection
                        }
                        // Writes into the list returned by getRightSymbols, so the rule itself
                        // changes.
                        symbols[i] = nt; // replace this terminal in the analysed rule with a new non terminal
                    }
                }
            }
            // New rules are collected and added only after the loop, because adding to rules while
            // enumerating it would throw.
            convertedToCNF.rules.AddRange(newRules); // add new converted rules 
        }

        /// <summary>
        /// Remove rules that have more than two non terminal symbols on the right hand.
        /// </summary>
        private void applyBin()
        {
            // ToList takes a snapshot, because the loop below removes rules from and adds rules to
            // the same list.
            var toSplit = convertedToCNF.rules.Where(rule => rule.getRightSymbols().Count > 2).ToList(); // rules that have more than two non terminals

            foreach (var rule in toSplit)
            {// split each rule
                convertedToCNF.rules.Remove(rule); // remove "long" rule
                var symbols = rule.getRightSymbols(); // right hand symbols
                var running = rule.getLeftSymbol(); // symbol to replace by split
                // A rule with n symbols needs n-2 new non-terminals. For example, A -> B C D E
                // becomes A -> B N1, N1 -> C N2, N2 -> D E.
                for (int i = 0; i < (symbols.Count - 2); i++)
                {
                    var newRunninng = generateNewNonTerminalAndAdd(); // generate a new symbol
                    convertedToCNF.rules.Add(new GenericRule(running, new List<GeneratorSymbol> { symbols[i], newRunninng })); // add a new rule running -> symbol(i) newRunning
                    running = newRunninng; // next symbol to replace is the new running non term
                }
                // add the rule: running -> symbol(n-1) symbol(n)
                convertedToCNF.rules.Add(new GenericRule(running, new List<GeneratorSymbol> { symbols[symbols.Count - 2], symbols[symbols.Count - 1] }));
            }
        }

        /// <summary>
        /// Determines the nullable symbols and adds the rules obtained by leaving nullable symbols out.
        /// Empty rules are removed and none are added, so the empty word itself is no longer derived.
        /// </summary>
        private void applyDel()
        {
            var nullables = new List<GeneratorSymbol>();
            bool notdone;
            // Repeats until a full pass finds no new nullable symbol. Every repeated pass adds at
            // least one left symbol, so the loop ends after at most as many passes as there are
            // distinct left symbols.
            do
            {
                notdone = false;
                foreach (var rule in convertedToCNF.rules)
                {
                    // Skipping known nullables also keeps each symbol in the list only once.
                    if (nullables.Contains(rule.getLeftSymbol()))
                        continue;// if the left symbol of the rule is nullable
                    if (rule.getRightSymbols().Count == 0)
                    {
                        // a symbol with an epsilon rule
                        nullables.Add(rule.getLeftSymbol());
                        notdone = true;
                    }
                    else
                    {
                        bool allNullable = true;
                        foreach (var symbol in rule.getRightSymbols())
                        {
                            if (!nullables.Contains(symbol))
                            {
                                allNullable = false;
                                break;
                            }
                        }
                        if (allNullable)
                        {
                            nullables.Add(rule.getLeftSymbol());
                            notdone = true;
                        }
                    }
                }
            } while (notdone);

            // Results go into a separate set because rules is being enumerated below.
            var newRules = new HashSet<GeneratorRule>();
            foreach (var rule in convertedToCNF.rules)
            {
                newRules.UnionWith(removeSymbolAndReturn(nullables, rule));
            }

            convertedToCNF.rules.RemoveAll(rule => rule.getRightSymbols().Count == 0);
            foreach (var rule in newRules)
            {
                if (rule.getRightSymbols().Count > 0 && !convertedToCNF.rules.Contains(rule))
                    convertedToCNF.rules.Add(rule);
            }
        }

        /// <summary>
        /// Removes nullables from rule. Return new rules with nullables
        /// removed (if there are any).
        /// </summary>
        /// <returns>Returns the new rules that can be generated from the given rule</returns>
        private HashSet<GeneratorRule> removeSymbolAndReturn(List<GeneratorSymbol> nullables, GeneratorRule rule)
        {
            var returningRules = new HashSet<GeneratorRule>();

            var symbols = rule.getRightSymbols();

            // Removes each nullable occurrence in turn and recurses on the shortened rule to cover
            // all combinations. For example, A -> B C with both nullable yields A -> C, A -> B and
            // A -> (empty).
            for (int i = 0; i < symbols.Count; i++)
            {
                if (nullables.Contains(symbols[i]))
                {
                    GeneratorRule newRule = new GenericRule(rule);
                    newRule.getRightSymbols().RemoveAt(i);
                    returningRules.Add(newRule);
                    returningRules.UnionWith(removeSymbolAndReturn(nullables, newRule));
                }
            }

            return returningRules;
        }

        /// <summary>
        /// Process unit rules. Removes rules with a single non-terminal symbol on the right hand.
        /// </summary>
        private void applyUnit()
        {
            var newRules = new HashSet<GeneratorRule>();
            var removedRules = new HashSet<GeneratorRule>();

            foreach (var rule in convertedToCNF.rules)
            {
                // Only unit rules whose single symbol is a non-terminal are replaced. A -> a
                // stays.
                if (isNonTerminalUnitRule(rule))
                {
                    // the non-terminals reachable from the right hand through unit rules (B, and C for B -> C)
                    var reachable = new List<GeneratorSymbol> { rule.getRightSymbols()[0] };
                    for (int i = 0; i < reachable.Count; i++)
                        foreach (var rule2 in convertedToCNF.rules)
                            if (rule2.getLeftSymbol().Equals(reachable[i]) && isNonTerminalUnitRule(rule2) && !reachable.Contains(rule2.getRightSymbols()[0]))
                                reachable.Add(rule2.getRightSymbols()[0]);
                    // for every rule with a single non-terminal symbol on the right hand
                    foreach (var rule2 in convertedToCNF.rules)
                    {
                        if (reachable.Contains(rule2.getLeftSymbol()) && !isNonTerminalUnitRule(rule2))
                        {
                            // find symbols appearing on the left side of the producing rule
                            // create rule A -> abcd where A -> B previously
                            newRules.Add(new GenericRule(rule.getLeftSymbol(), rule2.getRightSymbols()));
                        }
                    }
                    removedRules.Add(rule); // remove the reducible rule
                }
            }

            // Removal happens after the loop to avoid changing rules while it is being enumerated.
            foreach (var rule in removedRules)
                convertedToCNF.rules.Remove(rule);

            foreach (var rule in newRules)
            {
                if (!convertedToCNF.rules.Contains(rule))
                    convertedToCNF.rules.Add(rule);
            }
        }

        private bool isNonTerminalUnitRule(GeneratorRule rule)
        {
            return rule.amIUnitRule() && !rule.getRightSymbols()[0].isTerminal();
        }

        /// <summary>
        /// Remove duplicate rules which may possibly appeared during conversion.
        /// </summary>
        private bool removeDuplicates()
        {
            var unique = new List<GeneratorRule>();
            foreach (var rule in convertedToCNF.rules)
                if (!unique.Any(kept => kept.Equals(rule)))
                    unique.Add(rule);
            bool removed = unique.Count < convertedToCNF.rules.Count;
            convertedToCNF.rules = unique;
            return removed;
        }

        /// <summary>
        /// Generates a new non terminal and adds this symbol as a non terminal to the grammar.
        /// </summary>
        private GeneratorSymbol generateNewNonTerminalAndAdd()
        {
            var newSymbol = generateNewNonTerminal();
            convertedToCNF.nonTerminalSymbols.Add(newSymbol);
            return newSymbol;
        }

        /// <summary>
        /// Generates a new non terminal but does not add this non terminal symbol anywhere (in the grammar).
        /// </summary>
        private GeneratorSymbol generateNewNonTerminal()
        {
            bool done;
            // Advances lastNonTerminalSymbol until it matches no existing Value. For example, if A
            // and B exist, the result is C.
            do
            { // until not done
                done = true;
                foreach (var nonTermSymbol in convertedToCNF.nonTerminalSymbols)
                { // contains?
                    if (nonTermSymbol.Value.Equals(lastNonTerminalSymbol))
                    { // yes, replace and iterate again
                        ++lastNonTerminalSymbol;
                        done = false;
                    }
                } // not replaced
            } while (!done);
            // create a new non terminal
            var symbol = new GeneratorSymbol(lastNonTerminalSymbol, SymbolType.stNonterminal);
            // Advances past the returned char, because generateNewNonTerminal does not add the
            // symbol, so the next call must not hand out the same name.
            ++lastNonTerminalSymbol;
            return symbol;
        }
    }
}
