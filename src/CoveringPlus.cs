/*
 * Handles the same four covering cases as the plain covering, but each new rule is an sRule given
 * a fresh Utils.randomDouble() probability. Every rule is logged in the current iteration as
 * covered before it enters the grammar. One-symbol rules are added directly, TerminalCovering
 * through g.AddRule and StartCovering through RulesContainer.addRule. Two-symbol rules go through
 * addWithCrowding.
 */
using GCS.GCSBase;
using GCS.GCSBase.Helpers;

namespace GCS
{
    class CoveringPlus : CoveringBase
    {
        public override Rule TerminalCovering(Grammar g, Symbol s)
        {
            sRule Result = new sRule(RandomNonterminal(g), s, Utils.randomDouble());
            currentIteration.addCoveringRule(Result);
            g.AddRule(Result);
            return Result;
        }

        public override Rule StartCovering(Grammar g, Symbol s)
        {
            sRule Result = new sRule(g.StartSymbol, s, Utils.randomDouble());
            currentIteration.addCoveringRule(Result);
            g.RulesContainer.addRule(Result);
            return Result;
        }

        public override Rule AggressiveCovering(Grammar g, Symbol s1, Symbol s2)
        {
            sRule Result = new sRule(RandomNonterminal(g), s1, s2, Utils.randomDouble());
            currentIteration.addCoveringRule(Result);
            g.RulesContainer.addWithCrowding(Result);
            return Result;
        }

        public override Rule FinalCovering(Grammar g, Symbol s1, Symbol s2)
        {
            sRule Result = new sRule(g.StartSymbol, s1, s2, Utils.randomDouble());
            currentIteration.addCoveringRule(Result);
            g.RulesContainer.addWithCrowding(Result);
            return Result;
        }
    }
}
