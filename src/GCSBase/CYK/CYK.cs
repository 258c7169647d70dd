using System;
using System.Collections.Generic;

namespace GCS.GCSBase.CYK
{
    /// <summary>
    /// Classic parser: a cell holds true where the nonterminal derives the span, and the example
    /// is parsed when the start symbol reaches the top cell.
    /// </summary>
    [Serializable]
    public class CYK : CYKBase
    {
        public CYK(Settings settings)
            : base(settings)
        {
            covering = new Covering();
        }

        protected override void initCell(int idx, Rule rule)
        {
            PArray[0, idx, grammar.symbolIdx(rule.Left)] = true;
        }

        protected override void calcCell(int c1idx1, int c1idx2, int c2idx1, int c2idx2, int coidx1, int coidx2, Rule rule)
        {
            PArray[coidx1, coidx2, grammar.symbolIdx(rule.Left)] = true;
        }

        protected override object getResult()
        {
            for (int i = 0; i < grammar.NonterminalSymbols.Count; i++)
                if (grammar.NonterminalSymbols[i].isStart() && !Equals(PArray[sequence.Length - 1, 0, i], defaultValue))
                    return true;
            return false;
        }

        public override bool isParsed(object result)
        {
            return (bool)result;
        }
    }
}
