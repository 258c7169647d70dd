/*
 * Carries the outcome of evaluating one example: whether it parsed, a two-dimensional table of
 * CellRule lists, and an untyped parameter set by the caller.
 */
using GCS.GCSBase.Helpers;
using System.Collections.Generic;

namespace GCS.GCSBase
{
    public class SingleExampleEvaluation
    {
        private object mParam;
        private bool mParsed;
        private List<CellRule>[,] rulesTable;

        public object MParam
        {
            get
            {
                return mParam;
            }

            set
            {
                mParam = value;
            }
        }

        public bool MParsed
        {
            get
            {
                return mParsed;
            }

            set
            {
                mParsed = value;
            }
        }

        public List<CellRule>[,] RulesTable
        {
            get
            {
                return rulesTable;
            }

            set
            {
                rulesTable = value;
            }
        }
    }
}
