/*
 * Builds plain Rule objects for four covering cases, records each in the current iteration's
 * report as a covered addition, then adds it to the grammar. Terminal and aggressive covering put
 * a random nonterminal on the left; start and final covering put the start symbol there. The two
 * one-symbol rules are added directly, while the two two-symbol rules go through addWithCrowding.
 */
using System;
using GCS.GCSBase;

namespace GCS
{
    [Serializable]
    class Covering : CoveringBase
    {
        public override Rule TerminalCovering(Grammar g, Symbol s)
        {
            Rule Result = new Rule(RandomNonterminal(g), s);
            currentIteration.addCoveringRule(Result);
            g.AddRule(Result);
            return Result;
        }

        public override Rule StartCovering(Grammar g, Symbol s)
        {
            Rule Result = new Rule(g.StartSymbol, s);
            currentIteration.addCoveringRule(Result);
            g.RulesContainer.addRule(Result);
            return Result;
        }

        public override Rule AggressiveCovering(Grammar g, Symbol s1, Symbol s2)
        {
            Rule Result = new Rule(RandomNonterminal(g), s1, s2);
            currentIteration.addCoveringRule(Result);
            g.RulesContainer.addWithCrowding(Result);
            return Result;
        }

        public override Rule FinalCovering(Grammar g, Symbol s1, Symbol s2)
        {
            Rule Result = new Rule(g.StartSymbol, s1, s2);
            currentIteration.addCoveringRule(Result);
            g.RulesContainer.addWithCrowding(Result);
            return Result;
        }
    }
}
