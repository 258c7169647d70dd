/*
 * Base for covering operators, each building a Rule from the grammar and one or two symbols;
 * subclasses supply the four strategies and setIteration points them at the Iteration in use.
 */
using System;

using GCS.GCSBase.Helpers;
using GCS.Visualisation;

namespace GCS.GCSBase
{
    [Serializable]
    public abstract class CoveringBase
    {
        protected Iteration currentIteration;

        public abstract Rule TerminalCovering(Grammar g, Symbol s);
        public abstract Rule StartCovering(Grammar g, Symbol s);
        public abstract Rule AggressiveCovering(Grammar g, Symbol s1, Symbol s2);
        public abstract Rule FinalCovering(Grammar g, Symbol s1, Symbol s2);

        protected Symbol RandomNonterminal(Grammar g)
        {
            // Returns null when the grammar has no nonterminals, so callers must handle a missing
            // symbol.
            if (g.NonterminalSymbols.Count > 0)
            {
                int randomIndex = Utils.randomInteger(g.NonterminalSymbols.Count);
                return g.NonterminalSymbols[randomIndex];
            } else
                return null;
        }

        public void setIteration(Iteration it)
        {
            currentIteration = it;
        }
    }
}
