using System;
using System.Collections.Generic;
using System.Linq;
using GCS.GCSBase.Helpers;
using GCS.Visualisation;

namespace GCS.GCSBase.CYK
{
    /// <summary>
    /// CYK chart parser with covering. PArray is indexed [span length - 1, start position,
    /// nonterminal] and holds the parser's cell value, or defaultValue where nothing derives the
    /// span; RulesTable holds the rules placed in each cell.
    /// </summary>
    [Serializable]
    public abstract class CYKBase
    {
        protected static object maxValue = 1;
        protected static object defaultValue = null;

        protected object[,,] PArray;
        protected List<CellRule>[,] RulesTable;
        protected Symbol[] sequence;
        protected Grammar grammar;
        protected Settings settings;
        protected CoveringBase covering;

        protected CYKBase(Settings settings)
        {
            setSettings(settings);
        }

        public void setSettings(Settings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// The covering reports the rules it adds to this iteration.
        /// </summary>
        public void setIteration(Iteration iteration)
        {
            covering.setIteration(iteration);
        }

        protected abstract void initCell(int idx, Rule rule);
        protected abstract void calcCell(int c1idx1, int c1idx2, int c2idx1, int c2idx2, int coidx1, int coidx2, Rule rule);
        protected abstract object getResult();
        public abstract bool isParsed(object result);

        protected virtual List<Symbol> GetCellSymbols(int idx1, int idx2)
        {
            List<Symbol> symbols = new List<Symbol>();
            for (int i = 0; i < grammar.NonterminalSymbols.Count; i++)
                if (!Equals(PArray[idx1, idx2, i], defaultValue))
                    symbols.Add(grammar.NonterminalSymbols[i]);
            return symbols;
        }

        /// <summary>
        /// Parses one example, covers positive examples where the chart gets stuck, does the rule
        /// bookkeeping and updates the grammar's confusion counts.
        /// </summary>
        public virtual SingleExampleEvaluation CYKResult(string s, Grammar grammar, bool positive)
        {
            this.grammar = grammar;
            sequence = new Symbol[s.Length];
            for (int i = 0; i < s.Length; i++)
                sequence[i] = grammar.charToSymbol(s[i]);

            int n = sequence.Length;
            int nonterminals = grammar.NonterminalSymbols.Count;
            PArray = new object[n, n, nonterminals];
            RulesTable = new List<CellRule>[n, n];
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                {
                    RulesTable[i, j] = new List<CellRule>();
                    for (int k = 0; k < nonterminals; k++)
                        PArray[i, j, k] = defaultValue;
                }

            // Spans of length one: terminal rules, else terminal covering while it is allowed (start
            // covering when the single cell is also the top cell).
            for (int i = 0; i < n; i++)
            {
                bool found = false;
                foreach (Rule rule in grammar.Rules)
                    if (rule.Right2 == null && rule.Right1.Equals(sequence[i]))
                    {
                        found = true;
                        rule.TmpUsed = true;
                        initCell(i, rule);
                        RulesTable[0, i].Add(new CellRule(rule));
                    }

                if (!found && positive && (n > 1 ? settings.isTerminalCoveringAllowed : settings.isStartCoveringAllowed))
                {
                    Rule rule = n > 1 ? covering.TerminalCovering(grammar, sequence[i]) : covering.StartCovering(grammar, sequence[i]);
                    rule.TmpUsed = true;
                    initCell(i, rule);
                    RulesTable[0, i].Add(new CellRule(rule));
                }
            }

            for (int x = 1; x < n; x++)
                for (int y = 0; y < n - x; y++)
                {
                    for (int k = 0; k < x; k++)
                        foreach (Rule rule in grammar.Rules)
                            if (rule.Right2 != null
                                && !Equals(PArray[k, y, grammar.symbolIdx(rule.Right1)], defaultValue)
                                && !Equals(PArray[x - k - 1, y + k + 1, grammar.symbolIdx(rule.Right2)], defaultValue))
                            {
                                rule.TmpUsed = true;
                                calcCell(k, y, x - k - 1, y + k + 1, x, y, rule);
                                RulesTable[x, y].Add(new CellRule(rule, new Coordinates(k, y), new Coordinates(x - k - 1, y + k + 1)));
                            }

                    // Inner cells are filled by any nonterminal, the top cell only by the start symbol.
                    bool filled = x != n - 1
                        ? GetCellSymbols(x, y).Count > 0
                        : !Equals(PArray[x, y, grammar.symbolIdx(grammar.StartSymbol)], defaultValue);
                    if (!filled && positive)
                        coverCell(x, y);
                }

            object result = getResult();

            foreach (CellRule cellRule in RulesTable[n - 1, 0])
                if (cellRule.Rule.isStart())
                    fillRulesTableUsages(cellRule, positive);

            SingleExampleEvaluation evaluation = new SingleExampleEvaluation();
            evaluation.MParam = result;
            evaluation.MParsed = isParsed(result);
            evaluation.RulesTable = RulesTable;

            removeUnusedCellRules(s);
            fillDebtsProfits(s, positive);

            if (evaluation.MParsed && positive)
                grammar.TruePositive++;
            else if (!evaluation.MParsed && !positive)
                grammar.TrueNegative++;
            else if (evaluation.MParsed)
                grammar.FalsePositive++;
            else
                grammar.FalseNegative++;

            foreach (Rule rule in grammar.Rules)
                rule.TmpUsed = false;

            return evaluation;
        }

        /// <summary>
        /// Aggressive covering below the top row (with its probability), final covering in the top
        /// cell, over a random split whose both parts hold a nonterminal.
        /// </summary>
        private void coverCell(int x, int y)
        {
            List<int> splits = new List<int>();
            for (int k = 0; k < x; k++)
                if (GetCellSymbols(k, y).Count > 0 && GetCellSymbols(x - k - 1, y + k + 1).Count > 0)
                    splits.Add(k);
            if (splits.Count == 0)
                return;

            int split = Utils.getRandomListElement(splits);
            Symbol s1 = Utils.getRandomListElement(GetCellSymbols(split, y));
            Symbol s2 = Utils.getRandomListElement(GetCellSymbols(x - split - 1, y + split + 1));

            Rule rule = null;
            if (x != sequence.Length - 1)
            {
                if (Utils.throwADice(settings.agressiveCoveringProbability))
                    rule = covering.AggressiveCovering(grammar, s1, s2);
            }
            else if (settings.isFullCoveringAllowed)
                rule = covering.FinalCovering(grammar, s1, s2);

            if (rule != null)
            {
                rule.TmpUsed = true;
                RulesTable[x, y].Add(new CellRule(rule, new Coordinates(split, y), new Coordinates(x - split - 1, y + split + 1)));
                calcCell(split, y, x - split - 1, y + split + 1, x, y, rule);
            }
        }

        /// <summary>
        /// The cell rules of a child cell that derive the given symbol.
        /// </summary>
        private IEnumerable<CellRule> childRules(Coordinates cell, Symbol left)
        {
            if (cell == null)
                yield break;
            foreach (CellRule cellRule in RulesTable[cell.X, cell.Y])
                if (cellRule.Rule.Left == left)
                    yield return cellRule;
        }

        /// <summary>
        /// Marks the derivation under a cell rule as used; each of its rules counts one proper
        /// (positive example) or invalid (negative example) use.
        /// </summary>
        protected void fillRulesTableUsages(CellRule cellRule, bool positive)
        {
            if (cellRule.UsedInParsing)
                return;
            cellRule.UsedInParsing = true;
            if (positive)
                cellRule.Rule.UsagesInProperParsing++;
            else
                cellRule.Rule.UsagesInInvalidParsing++;

            if (cellRule.Rule.isNonterminal())
            {
                foreach (CellRule child in childRules(cellRule.Cell1Coordinates, cellRule.Rule.Right1))
                    fillRulesTableUsages(child, positive);
                foreach (CellRule child in childRules(cellRule.Cell2Coordinates, cellRule.Rule.Right2))
                    fillRulesTableUsages(child, positive);
            }
        }

        /// <summary>
        /// Drops the cell rules that no derivation of the start symbol used.
        /// </summary>
        protected void removeUnusedCellRules(string s)
        {
            for (int i = 0; i < s.Length; i++)
                for (int j = 0; j < s.Length; j++)
                    RulesTable[i, j].RemoveAll(cellRule => !cellRule.UsedInParsing);
        }

        /// <summary>
        /// Along the derivation, a rule earns profit (positive example) or debt (negative example):
        /// baseAmount in the top cell, multiplied by baseAmountReductionCoefficient at each level down.
        /// </summary>
        protected void fillDebtsProfits(string s, bool positive)
        {
            int top = s.Length - 1;
            foreach (CellRule cellRule in RulesTable[top, 0])
                cellRule.TmpVal = settings.baseAmount;

            for (int x = top; x >= 0; x--)
                for (int y = 0; y < s.Length - x; y++)
                    foreach (CellRule cellRule in RulesTable[x, y])
                    {
                        if (cellRule.TmpVal == 0.0)
                            continue;
                        if (positive)
                            cellRule.Rule.Profit += cellRule.TmpVal;
                        else
                            cellRule.Rule.Debt += cellRule.TmpVal;

                        double amount = cellRule.TmpVal * settings.baseAmountReductionCoefficient;
                        if (cellRule.Rule.isNonterminal())
                            foreach (CellRule child in childRules(cellRule.Cell1Coordinates, cellRule.Rule.Right1)
                                .Concat(childRules(cellRule.Cell2Coordinates, cellRule.Rule.Right2)))
                                child.TmpVal = Math.Max(child.TmpVal, amount);
                    }
        }
    }
}
