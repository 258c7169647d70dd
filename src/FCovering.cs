/*
 * Covers with fRule objects: a random nonterminal or the start symbol on the left, one or two
 * given symbols on the right. Only the two-symbol rules pass a Utils.randomDouble() value to their
 * constructor; the one-symbol ones are built from symbols alone. Each rule is logged as a covered
 * addition in the current iteration, then added to the grammar, two-symbol rules via
 * addWithCrowding.
 */
using GCS.GCSBase;
using GCS.fGCS;
using GCS.GCSBase.Helpers;

namespace GCS
{
    class FCovering : CoveringBase
    {
        public override Rule TerminalCovering(Grammar g, Symbol s)
        {
            fRule Result = new fRule(RandomNonterminal(g), s);
            currentIteration.addCoveringRule(Result);
            g.AddRule(Result);
            return Result;
        }

        public override Rule StartCovering(Grammar g, Symbol s)
        {
            fRule Result = new fRule(g.StartSymbol, s);
            currentIteration.addCoveringRule(Result);
            g.RulesContainer.addRule(Result);
            return Result;
        }

        public override Rule AggressiveCovering(Grammar g, Symbol s1, Symbol s2)
        {
            fRule Result = new fRule(RandomNonterminal(g), s1, s2, Utils.randomDouble());
            currentIteration.addCoveringRule(Result);
            g.RulesContainer.addWithCrowding(Result);
            return Result;
        }

        public override Rule FinalCovering(Grammar g, Symbol s1, Symbol s2)
        {
            fRule Result = new fRule(g.StartSymbol, s1, s2, Utils.randomDouble());
            currentIteration.addCoveringRule(Result);
            g.RulesContainer.addWithCrowding(Result);
            return Result;
        }
    }
}
