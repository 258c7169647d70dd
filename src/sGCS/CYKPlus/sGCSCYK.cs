/*
 * Runs a stochastic CYK parse of one sequence over a probabilistic grammar, recording which
 * nonterminals derive each span and which rules were used, and adding covering rules to the
 * grammar when a positive example cannot be parsed. PArray[x, y, k] holds the value for
 * nonterminal k over the x+1 symbols starting at position y, with null marking an empty cell;
 * RulesTable[x, y] lists the rules applied there. CYKResult fills the bottom row, then longer
 * spans in increasing length, then reads the top cell [n-1, 0] through getResult and isParsed.
 * Each call also updates the grammar's confusion counts and clears the TmpUsed flags it set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GCS.GCSBase.CYK;
using GCS.GCSBase;
using GCS.GCSBase.Helpers;

namespace GCS.sGCS.CYKPlus
{
    internal class sGCSCYK : CYKBase
    {

        public sGCSCYK(Settings settings) : 
            base(settings)
        {
            // Null is the empty-cell marker that every filled-cell check in this class compares
            // against.
            maxValue = 1;
            defaultValue = null;
            covering = new CoveringPlus();
        }

        protected override void initCell(int idx, Rule rule)
        {
            // Bottom-row cells take the rule's probability directly; row 0 holds spans of one
            // symbol.
            PArray[0, idx, grammar.symbolIdx(rule.Left)] = ((sRule)rule).Probability;
        }

        protected override void calcCell(int c1idx1, int c1idx2, int c2idx1, int c2idx2, int coidx1, int coidx2, Rule rule)
        {
            // How a cell combines alternatives depends on the mode. For a rule of probability 0.5
            // over children 0.4 and 0.6, BaumWelch and Viterbi start the cell at 0.12 and MinProb
            // at 0.4. A second derivation worth 0.2 then gives 0.32 by summing in BaumWelch and
            // 0.2 by maximum in Viterbi; MinProb keeps the maximum over derivations of the
            // smallest of rule and child values. Any other mode leaves the cell untouched.
            if (settings.sMode == sGCSMode.BaumWelch)
            {
                if (PArray[coidx1, coidx2, grammar.symbolIdx(rule.Left)] == defaultValue)
                    PArray[coidx1, coidx2, grammar.symbolIdx(rule.Left)] = ((sRule)rule).Probability * (double)PArray[c1idx1, c1idx2, grammar.symbolIdx(rule.Right1)] * (double)PArray[c2idx1, c2idx2, grammar.symbolIdx(rule.Right2)];
                else
                    PArray[coidx1, coidx2, grammar.symbolIdx(rule.Left)] = (double)PArray[coidx1, coidx2, grammar.symbolIdx(rule.Left)] + ((sRule)rule).Probability * (double)PArray[c1idx1, c1idx2, grammar.symbolIdx(rule.Right1)] * (double)PArray[c2idx1, c2idx2, grammar.symbolIdx(rule.Right2)];
            }
            else if (settings.sMode == sGCSMode.Viterbi)
            {
                if (PArray[coidx1, coidx2, grammar.symbolIdx(rule.Left)] == defaultValue)
                    PArray[coidx1, coidx2, grammar.symbolIdx(rule.Left)] = ((sRule)rule).Probability * (double)PArray[c1idx1, c1idx2, grammar.symbolIdx(rule.Right1)] * (double)PArray[c2idx1, c2idx2, grammar.symbolIdx(rule.Right2)];
                else
                    PArray[coidx1, coidx2, grammar.symbolIdx(rule.Left)] = Math.Max((double)PArray[coidx1, coidx2, grammar.symbolIdx(rule.Left)], ((sRule)rule).Probability * (double)PArray[c1idx1, c1idx2, grammar.symbolIdx(rule.Right1)] * (double)PArray[c2idx1, c2idx2, grammar.symbolIdx(rule.Right2)]);
            }
            else if (settings.sMode == sGCSMode.MinProb)
            {
                if (PArray[coidx1, coidx2, grammar.symbolIdx(rule.Left)] == defaultValue)
                    PArray[coidx1, coidx2, grammar.symbolIdx(rule.Left)] = Math.Min((Math.Min(((sRule)rule).Probability, (double)PArray[c1idx1, c1idx2, grammar.symbolIdx(rule.Right1)])), (double)PArray[c2idx1, c2idx2, grammar.symbolIdx(rule.Right2)]);
                else
                    PArray[coidx1, coidx2, grammar.symbolIdx(rule.Left)] = Math.Max((double)PArray[coidx1, coidx2, grammar.symbolIdx(rule.Left)], Math.Min((Math.Min(((sRule)rule).Probability, (double)PArray[c1idx1, c1idx2, grammar.symbolIdx(rule.Right1)])), (double)PArray[c2idx1, c2idx2, grammar.symbolIdx(rule.Right2)]));
            } 
        }

        /// <summary>
        /// Sums the top-cell values of every start nonterminal, so with no filled start entry the
        /// result is 0 rather than null.
        /// </summary>
        protected override object getResult()
        {
            double result = 0;
            for (int i = 0; i < grammar.NonterminalSymbols.Count; i++) 
            {
                if (grammar.NonterminalSymbols[i].isStart()) 
                {
                    if (PArray[sequence.Length - 1, 0, i] != defaultValue)
                    {
                        result = result + (double)PArray[sequence.Length - 1, 0, i];
                    }
                }
            }
            return result; 
        }

        /// <summary>
        /// The comparison is strict: a result equal to parsingThreshold counts as not parsed.
        /// </summary>
        public override bool isParsed(object result) {
            if (result == null)
                return false;
            else
                return (double)result > settings.parsingThreshold; 
        }


        public override SingleExampleEvaluation CYKResult(string s, Grammar grammar, bool positive)
        {
            char[] chars = s.ToCharArray();
            sequence = new Symbol[chars.Length];

            for (int i = 0; i < chars.Length; ++i)
            {
                sequence[i] = grammar.charToSymbol(chars[i]);
            }

            this.grammar = grammar;
            // Tables are rebuilt on each call and sized n by n, though only cells with x + y < n
            // are ever filled.
            PArray = new object[s.Length, s.Length, grammar.NonterminalSymbols.Count];
            RulesTable = new List<CellRule>[s.Length, s.Length];
            
            for (int i = 0; i < s.Length; i++)
            {
                for (int j = 0; j < s.Length; j++)
                {
                    RulesTable[i, j] = new List<CellRule>();
                    for (int k = 0; k < grammar.NonterminalSymbols.Count; k++) 
                    {
                        PArray[i, j, k] = defaultValue;
                    }
                }
            }

            for (int i = 0; i < sequence.Length; i++)
            {
                
                bool wasInserted = false;
                foreach (Rule rule in grammar.Rules)
                {
                    // Any rule whose first right symbol is this terminal seeds the bottom cell, so
                    // a cell may receive several rules.
                    if (rule.Right1.Equals(sequence[i]))
                    {
                        wasInserted = true;
                        initCell(i, rule);
                        rule.TmpUsed = true;
                        RulesTable[0, i].Add(new CellRule(rule));
                    }
                }

                // Covering is applied only to positive examples, terminal covering only while it is
                // allowed. A one-symbol sequence needs start covering, because its single cell is
                // also the top cell.
                if (!wasInserted && positive && (settings.isTerminalCoveringAllowed || sequence.Length == 1))
                {
                    Rule rule;
                    if (sequence.Length > 1)
                    {
                        rule = covering.TerminalCovering(grammar, sequence[i]);
                        rule.TmpUsed = true;
                        initCell(i, rule);
                        RulesTable[0, i].Add(new CellRule(rule));
                    }
                    else
                    {
                        if (settings.isStartCoveringAllowed)
                        {
                            rule = covering.StartCovering(grammar, sequence[i]);
                            rule.TmpUsed = true;
                            initCell(i, rule);
                            RulesTable[0, i].Add(new CellRule(rule));
                        }

                    }
                }

            }

            // x is the span length minus one; split k puts k+1 symbols in the left child [k, y]
            // and the rest in the right child [x-k-1, y+k+1]. For n=4, x=2, y=1: k=0 pairs [0,1]
            // with [1,2], and k=1 pairs [1,1] with [0,3].
            for (int x = 1; x <= sequence.Length - 1; x++)
            {
                for (int y = 0; y <= sequence.Length - x - 1; y++)
                {
                   
                    for (int k = 0; k <= x - 1; k++)
                    {
                        foreach (Rule rule2 in grammar.Rules)
                        {
                            if (rule2.Right2 != null)
                            {
                                // Both child cells must hold the rule's right symbols; the cast to
                                // double? makes an empty cell's null compare equal to the null
                                // default.
                                if ((!((double?)PArray[k, y, grammar.symbolIdx(rule2.Right1)]).Equals(defaultValue)) && (!((double?)PArray[x - k - 1, y + k + 1, grammar.symbolIdx(rule2.Right2)]).Equals(defaultValue)))
                                {
                                    rule2.TmpUsed = true;
                                    calcCell(k, y, (x - k - 1), (y + k + 1), x, y, rule2);
                                    RulesTable[x, y].Add(new CellRule(rule2, new Coordinates(k, y), new Coordinates((x - k - 1), (y + k + 1))));

                                }
                            }
                        }
                    }

                    //робим спадкове покриття
                    
                    bool wasInserted = false;
                    if (x != sequence.Length - 1)
                    { //невелике покриття, перевіряємо чи вставлявся хоч один нетерміналний символ
                        for (int k = 0; k < grammar.NonterminalSymbols.Count; k++)
                        {
                            if (!((double?)PArray[x, y, k]).Equals(defaultValue))
                                wasInserted = true;
                        }
                    }
                    else
                    {
                        //велике покриття перевіряємо чи вставлявся початковий символ
                        if (!((double?)PArray[x, y, grammar.symbolIdx(grammar.StartSymbol)]).Equals(defaultValue))
                            wasInserted = true;
                    }

                    if (!wasInserted && positive)
                    {
                        Rule rule = null;

                        //Сумлінно визначаємо можливість повтореного виведення цього правила
                        List<int> splits = new List<int>();
                        // Only splits whose two child cells each hold at least one nonterminal are
                        // candidates; with none, this cell gets no covering.
                        for (int k = 0; k < x; k++)
                        {
                            List<Symbol> sym1 = GetCellSymbols(k, y);
                            List<Symbol> sym2 = GetCellSymbols(x - k - 1, y + k + 1);
                            if (sym1.Count > 0 && sym2.Count > 0)
                                splits.Add(k);
                        }
                        if (splits.Count > 0)
                        {
                            // Covering picks a random candidate split and a random nonterminal
                            // from each child cell, so the same sequence can yield different
                            // covering rules on different calls.
                            int splitIdx = Utils.randomInteger(splits.Count);
                            List<Symbol> syms1 = GetCellSymbols(splits[splitIdx], y);
                            List<Symbol> syms2 = GetCellSymbols(x - splits[splitIdx] - 1, y + splits[splitIdx] + 1);
                            int s1Random = Utils.randomInteger(syms1.Count);
                            int s2Random = Utils.randomInteger(syms2.Count);

                            if (x != sequence.Length - 1)
                            {//невелике покриття
                                // Inner cells are covered only with probability
                                // agressiveCoveringProbability, the top cell only when full
                                // covering is allowed; cells of a negative example are never
                                // covered.
                                if (Utils.throwADice(settings.agressiveCoveringProbability))
                                    rule = covering.AggressiveCovering(grammar, syms1[s1Random], syms2[s2Random]);
                            }
                            else
                            {
                                if (settings.isFullCoveringAllowed)
                                    rule = covering.FinalCovering(grammar, syms1[s1Random], syms2[s2Random]);
                            }

                            if (rule != null)
                            {
                                rule.TmpUsed = true;
                                RulesTable[x, y].Add(new CellRule(rule, new Coordinates(splits[splitIdx], y), new Coordinates(x - splits[splitIdx] - 1, y + splits[splitIdx] + 1)));

                                // The new rule's children come from filled cells, so the double
                                // casts in calcCell do not meet a null.
                                calcCell(splits[splitIdx], y, (x - splits[splitIdx] - 1), (y + splits[splitIdx] + 1), x, y, rule);
                            }
                        }

                    }
                }
            }

            object result = getResult();
       
            // Only top-cell entries whose rule is a start rule are passed to fillRulesTableUsages.
            for(int i = 0; i < RulesTable[sequence.Length - 1,0].Count; i++)
                if(RulesTable[sequence.Length - 1,0][i].Rule.isStart())
                    fillRulesTableUsages(RulesTable[sequence.Length - 1,0][i], positive);

            SingleExampleEvaluation eval = new SingleExampleEvaluation();
            eval.MParam = result;
            eval.MParsed = isParsed(result);
            eval.RulesTable = RulesTable;

            removeUnusedCellRules(s);
            fillDebtsProfits(s, positive);

            // Exactly one of the four confusion counters on the grammar is incremented per call,
            // chosen from isParsed and the example's label.
            if (isParsed(result) & positive)
                grammar.TruePositive++;
            else if (!isParsed(result) && !positive)
                grammar.TrueNegative++;
            else if (isParsed(result) && !positive)
                grammar.FalsePositive++;
            else grammar.FalseNegative++;

            // Clearing TmpUsed here lets the next call start with no rules marked.
            foreach (Rule rule in grammar.Rules)	//обнулюємо tmp занесення правил
            {
                rule.TmpUsed = false;
            }

            return eval;
        }
        
        /// <summary>
        /// Returns the nonterminals with a filled entry in cell [idx1, idx2], in the order of
        /// grammar.NonterminalSymbols.
        /// </summary>
        protected override List<Symbol> GetCellSymbols(int idx1, int idx2)
        {
            List<Symbol> syms = new List<Symbol>();
            for (int i = 0; i < grammar.NonterminalSymbols.Count; i++)
            {
                if (!((double?)PArray[idx1, idx2, i]).Equals(defaultValue))
                {
                    syms.Add(grammar.NonterminalSymbols[i]);
                }
            }
            return syms;
        }
    }
}
