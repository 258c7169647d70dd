/*
 * Ties a grammar Rule to the coordinates of up to two cells and a root cell, with a parsing-usage
 * flag, a public call counter and a scratch double. The three Rule-taking constructors differ only
 * in how many cell coordinates they set; they leave the rest null and the flag false. None of them
 * sets the root cell, which stays null until it is assigned through its property.
 */
using System;

namespace GCS
{
    [Serializable]
    public class CellRule
    {
        private Rule rule;
        private Coordinates cell2Coordinates;
        private Coordinates cell1Coordinates;
        private Coordinates rootCellCoordinates;
        private bool usedInParsing;
        public int calledNo = 0;
        private double tmpVal = 0.0;


        public double TmpVal
        {
            get { return tmpVal; }
            set { tmpVal = value; }
        }

        public bool UsedInParsing
        {
            get { return usedInParsing; }
            set { usedInParsing = value; }
        }

        public Rule Rule
        {
            get { return rule; }
            set { rule = value; }
        }

        public Coordinates Cell1Coordinates
        {
            get { return cell1Coordinates; }
            set { cell1Coordinates = value; }
        }
        public Coordinates Cell2Coordinates
        {
            get { return cell2Coordinates; }
            set { cell2Coordinates = value; }
        }

        public Coordinates RootCellCoordinates
        {
            get { return rootCellCoordinates; }
            set { rootCellCoordinates = value; }
        }

        /// <summary>
        /// Leaves rule null, so ToString throws until Rule is assigned.
        /// </summary>
        public CellRule() { }

        public CellRule(Rule rule, Coordinates c1, Coordinates c2)
        {
            this.rule = rule;
            cell1Coordinates = c1;
            cell2Coordinates = c2;
            usedInParsing = false;
            tmpVal = 0.0;
        }


        public CellRule(Rule rule, Coordinates c1)
        {
            this.rule = rule;
            cell1Coordinates = c1;
            cell2Coordinates = null;
            usedInParsing = false;
            tmpVal = 0.0;
        }


        public CellRule(Rule rule)
        {
            this.rule = rule;
            cell1Coordinates = null;
            cell2Coordinates = null;
            usedInParsing = false;
            tmpVal = 0.0;
        }


        /// <summary>
        /// Shows only the rule; coordinates, flags and counters are not part of the text.
        /// </summary>
        public override string ToString()
        {
            return rule.ToString();
        }

    }
}
