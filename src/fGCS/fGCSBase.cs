/*
 * Runs the fuzzy CYK parse for the fuzzy variant, with FGCS wiring FGCSGrammar, FGCSGA and FGCSCYK
 * into the shared learning loop. PArray[row, start, nonterminal] holds a nullable double, where
 * null means no derivation, and row is the span length minus one. A cell value combines a rule's
 * membership with its two child values by t-norm and merges alternatives by s-norm. Row 0 comes
 * from single-symbol rules and higher rows from binary rules, and empty cells in positive examples
 * may receive covering rules. The whole-string value is compared with the grammar's threshold, and
 * the outcome updates rule usage, debt and profit data and the grammar's confusion counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GCS.fGCS.TNorms;
using GCS.fGCS.SNorms;
using GCS.fGCS.MembershipFunctions;
using GCS.GCS;
using GCS.GCSBase.CYK;
using GCS.GCSBase;
using GCS.GCSBase.GeneticAlgorithm;
using GCS.GCSBase.Helpers;

namespace GCS.fGCS
{
    public class FGCS : global::GCS.GCS.GCSBase
    {
        private FGCSCYK gcsCYK;
        private FGCSGrammar gcsGrammar;
        private FGCSGA gcsGA;

        public FGCS(Settings settings)
        {
            setSettings(settings);
        }

        public override void setSettings(Settings settings)
        {
            // Same order as the classic variant: the base creates the working copy, and the
            // grammar is built before the GA that takes it.
            base.setSettings(settings);
            gcsGrammar = new FGCSGrammar(workingCopySettings);
            gcsGA = new FGCSGA(gcsGrammar, workingCopySettings);
            gcsCYK = new FGCSCYK(workingCopySettings);
        }

        public override Grammar getGrammar()
        {
            return gcsGrammar;
        }

        public override CYKBase getCYK()
        {
            return gcsCYK;
        }

        public override GA getGA()
        {
            return gcsGA;
        }
    }

    class FGCSCYK : CYKBase
    {
        public FGCSCYK(Settings settings)
            : base(settings)
        {
            // assure this is how they want it
            CYKBase.maxValue = 1;
            // maxValue and defaultValue are static fields of CYKBase, so these values hold for
            // every parser in the process. A null defaultValue marks an empty cell.
            CYKBase.defaultValue = null;
            covering = new FCovering();
        }

        /// <summary>
        /// init cell
        /// </summary>
        protected override void initCell(int idx, Rule rule)
        {
            // there has been nothing yet
            if (PArray[0, idx, grammar.symbolIdx(rule.Left)] == null)
                PArray[0, idx, grammar.symbolIdx(rule.Left)] = ((fRule)rule).Membership;
            else
            {
                PArray[0, idx, grammar.symbolIdx(rule.Left)] = settings.sNorm.getSNormValue((double)PArray[0, idx, grammar.symbolIdx(rule.Left)], ((fRule)rule).Membership);
            }
        }

        /// <summary>
        /// The value is T(T(membership, left child), right child), so the product t-norm with
        /// membership 0.5 and children 0.8 and 0.5 gives 0.2. Both child cells must hold a value
        /// because they are cast to double, and the caller checks this first.
        /// </summary>
        protected override void calcCell(int c1idx1, int c1idx2, int c2idx1, int c2idx2, int coidx1, int coidx2, Rule rule)
        {
            double? tnormval = (settings.tNorm.getTNormValue(settings.tNorm.getTNormValue(((fRule)rule).Membership, (double)PArray[c1idx1, c1idx2, grammar.symbolIdx(rule.Right1)]),
                    (double)PArray[c2idx1, c2idx2, grammar.symbolIdx(rule.Right2)]));
            
            if (PArray[coidx1, coidx2, grammar.symbolIdx(rule.Left)] == defaultValue)
                PArray[coidx1, coidx2, grammar.symbolIdx(rule.Left)] = tnormval;
            else
            {        
                // find max
                PArray[coidx1, coidx2, grammar.symbolIdx(rule.Left)] =
                    settings.sNorm.getSNormValue((double)PArray[coidx1, coidx2, grammar.symbolIdx(rule.Left)], tnormval.Value);
            }
        }

        /// <summary>
        /// Merges the top-cell values of every start nonterminal by s-norm, starting from 0. With
        /// the max s-norm, values 0.3 and 0.7 give 0.7, and with no start value the result is 0.
        /// </summary>
        protected override object getResult()
        {
            double? parsedE = 0;
            // test all start symbols               
            for (int j = 0; j < grammar.NonterminalSymbols.Count; j++)
                if (grammar.NonterminalSymbols[j].isStart())
                    if (PArray[sequence.Length - 1, 0, j] != defaultValue)
                    {
                        parsedE = settings.sNorm.getSNormValue(parsedE.Value, (double)PArray[sequence.Length - 1, 0, j]);
                    }
            return parsedE;
        }

        /// <summary>
        /// The test is strictly greater than: with threshold 0.5, a result of exactly 0.5 is not
        /// parsed.
        /// </summary>
        public override bool isParsed(object result)
        {
            double? memberhip = (double?)result;
            double parsingThresholdTmp = ((FGCSGrammar)grammar).ParsingThreshold;
            return ((memberhip > parsingThresholdTmp) && (memberhip != null));
        }

        /// <summary>
        /// cyk
        /// </summary>
        public override SingleExampleEvaluation CYKResult(string s, Grammar grammar, bool positive)
        {
            //initialization - start symbols and their rules are defined to be "used"
            char[] charArray = s.ToCharArray();
            // Each character is mapped to its symbol through the grammar before any cell is
            // filled.
            sequence = new Symbol[charArray.Length];

            for (int i = 0; i < charArray.Length; i++)
            {
                sequence[i] = grammar.charToSymbol(charArray[i]);
            }

            this.grammar = grammar;

            // The first index is the span length minus one, the second the start position, and the
            // third the nonterminal index from symbolIdx. Cells whose row plus column reaches the
            // length stay empty.
            PArray = new object[s.Length, s.Length, grammar.NonterminalSymbols.Count];
            RulesTable = new List<CellRule>[s.Length, s.Length];

            for (int i = 0; i < s.Length; i++)
            {
                for (int j = 0; j < s.Length; j++)
                {
                    RulesTable[i, j] = new List<CellRule>();
                    for (int k = 0; k < grammar.NonterminalSymbols.Count; k++)
                        PArray[i, j, k] = defaultValue;
                }
            }

            //The first step - initialization of the first CYK row (and evaluation respectively)
            for (int i = 0; i < sequence.Length; i++)
            {
                bool foundRule = false;
              
                // Every rule whose first right symbol equals the character contributes to the cell
                // and is marked as used.
                foreach (Rule rule in grammar.Rules)
                {
                    if (rule.Right1.Equals(sequence[i]))
                    {
                        foundRule = true;
                        initCell(i, rule);
                        rule.TmpUsed = true; //end symbols always parse!
                        // mem this
                        RulesTable[0, i].Add(new CellRule(rule));
                    }
                }

                // A single-symbol example gets start covering instead of terminal covering, since
                // its only cell is the top one. Terminal covering runs only while it is allowed.
                if (!foundRule & positive && (settings.isTerminalCoveringAllowed || sequence.Length == 1))
                {
                    Rule tmpRule;
                    if (sequence.Length > 1)
                    {
                        tmpRule = covering.TerminalCovering(grammar, sequence[i]);   
                        tmpRule.TmpUsed = true;
                        initCell(i, tmpRule);
                        RulesTable[0, i].Add(new CellRule(tmpRule));
                    }
                    else if (settings.isStartCoveringAllowed)
                    {
                        tmpRule = covering.StartCovering(grammar, sequence[i]);
                        tmpRule.TmpUsed = true;
                        initCell(i, tmpRule);
                        RulesTable[0, i].Add(new CellRule(tmpRule));
                    }
                }
            }

            // For each span and start i, each split j pairs cell (j, i), spanning j + 1 symbols,
            // with cell (len - j - 1, i + j + 1). For length 3, len 2 and i 0, split 0 pairs the
            // first symbol with symbols two to three.
            for (int len = 1; len <= sequence.Length - 1; len++)
            {
                for (int i = 0; i <= sequence.Length - len - 1; i++)
                {
                    for (int j = 0; j <= len - 1; j++)
                    {
                        foreach (Rule rule in grammar.Rules)
                        {
                            // Only binary rules whose two right symbols both have values in the
                            // child cells apply. Each match is recorded in RulesTable with the
                            // coordinates of both children.
                            if (rule.Right2 != null)
                            {
                                if (!(((double?)PArray[j, i, grammar.symbolIdx(rule.Right1)]).Equals(defaultValue)) &&
                                    !(((double?)PArray[len - j - 1, i + j + 1, grammar.symbolIdx(rule.Right2)]).Equals(defaultValue)))
                                {
                                    rule.TmpUsed = true;
                                    calcCell(j, i, len - j - 1, i + j + 1, len, i, rule);
                                    // mem this
                                    RulesTable[len, i].Add(new CellRule(rule,
                                        new Coordinates(j, i), new Coordinates(len - j - 1, i + j + 1)));
                                }
                            }
                        }
                    }

                    // Below the top row, a value for any nonterminal counts as a derivation. In
                    // the top row, only the grammar's StartSymbol counts.
                    bool foundRule = false;

                    if (len != sequence.Length - 1)
                    {
                        for (int j = 0; j < grammar.NonterminalSymbols.Count; j++)
                        {
                            if (!(((double?)PArray[len, i, j]).Equals(defaultValue)))
                                foundRule = true;
                        }
                    }
                    else
                    {
                        if (!(((double?)PArray[len, i, grammar.symbolIdx(grammar.StartSymbol)]).Equals(defaultValue)))
                            foundRule = true;
                    }

                    if (!foundRule & positive)
                    {
                        Rule tmpRule = null;

                        // Collects the split points where both child cells hold at least one
                        // nonterminal. Covering is skipped when there are none.
                        List<int> applicables = new List<int>();
                        for (int j = 0; j < len; j++)
                        {
                            List<Symbol> leftCellSymbols = this.GetCellSymbols(j, i);
                            List<Symbol> rightCellSymbols = this.GetCellSymbols(len - j - 1, i + j + 1);

                            if ((leftCellSymbols.Count > 0) &&
                                (rightCellSymbols.Count > 0))
                                applicables.Add(j);
                        }

                        if (applicables.Count > 0)
                        {
                            // A random applicable split and a random symbol from each child cell
                            // become the right side of the covering rule.
                            int covJIdx = Utils.randomInteger(applicables.Count);
                            List<Symbol> leftCellSymbols = this.GetCellSymbols(applicables[covJIdx], i);
                            List<Symbol> rightCellSymbols = this.GetCellSymbols(len - applicables[covJIdx] - 1, i + applicables[covJIdx] + 1);

                            int idx1 = Utils.randomInteger(leftCellSymbols.Count);
                            int idx2 = Utils.randomInteger(rightCellSymbols.Count);

                            // Below the top row, aggressive covering runs with probability
                            // agressiveCoveringProbability, and otherwise continue moves on to the
                            // next start position. In the top row, final covering runs only when
                            // full covering is allowed.
                            if (len != sequence.Length - 1)
                            {
                                if (Utils.throwADice(settings.agressiveCoveringProbability))
                                    tmpRule = covering.AggressiveCovering(grammar, leftCellSymbols[idx1], rightCellSymbols[idx2]);
                                else
                                    continue;
                            }
                            else if (settings.isFullCoveringAllowed)
                                tmpRule = covering.FinalCovering(grammar, leftCellSymbols[idx1], rightCellSymbols[idx2]);

                            // The covering rule is recorded with its chosen children, and its
                            // value is computed at once through calcCell, which casts it to fRule.
                            if (tmpRule != null)
                            {
                                tmpRule.TmpUsed = true;
                                RulesTable[len, i].Add(new CellRule(tmpRule,
                                        new Coordinates(applicables[covJIdx], i), new Coordinates(len - applicables[covJIdx] - 1, i + applicables[covJIdx] + 1)));
                                this.calcCell(applicables[covJIdx], i, len - applicables[covJIdx] - 1, i + applicables[covJIdx] + 1, len, i, tmpRule);
                            }
                        }
                    }
                }
            }

            //evaluation of the length of an applicable substring in a grammar
            object res = getResult();

            //found rules final used rules
            for (int i = 0; i < RulesTable[sequence.Length - 1, 0].Count; i++)
                if (RulesTable[sequence.Length - 1, 0][i].Rule.isStart())
                    fillRulesTableUsages(RulesTable[sequence.Length - 1, 0][i], positive);

            // The parsed outcome is fixed from the result before unused cell rules are removed and
            // debts and profits are filled in.
            SingleExampleEvaluation aSingleEvaluation = new SingleExampleEvaluation();
            aSingleEvaluation.MParam = res;
            aSingleEvaluation.MParsed = isParsed(res);
            aSingleEvaluation.RulesTable = RulesTable;
            removeUnusedCellRules(s);
            fillDebtsProfits(s, positive);
            
            // Each example adds to exactly one of the four counters, and fillResults reads these
            // counters after a full pass.
            if (isParsed(res) & positive)
                grammar.TruePositive++;
            else if (!isParsed(res) && !positive)
                grammar.TrueNegative++;
            else if (isParsed(res) && !positive)
                grammar.FalsePositive++;
            else
                grammar.FalseNegative++;

            // Clears the used marks so that the next example starts with no rule marked.
            foreach (Rule rule in grammar.Rules)
                rule.TmpUsed = false;

            return aSingleEvaluation;
        }

        /// <summary>
        /// Lists the nonterminals holding a value in the cell, in nonterminal-index order, for
        /// covering to choose from.
        /// </summary>
        protected override List<Symbol> GetCellSymbols(int idx1, int idx2)
        {
            List<Symbol> list = new List<Symbol>();
            for (int i = 0; i < grammar.NonterminalSymbols.Count; i++)
            {
                if (!(((double?)PArray[idx1, idx2, i]).Equals(defaultValue)))
                {
                    list.Add(grammar.NonterminalSymbols[i]);
                }
            }
            return list;
        }
    }

}
