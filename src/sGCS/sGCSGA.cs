/*
 * Keeps rule probabilities consistent after genetic operators. Crossover swaps the probabilities
 * of the two generated rules, and inversion replaces p with 1 - p (0.3 becomes 0.7); both then
 * renormalize each left-hand symbol's rules to sum to 1. Mutation leaves probabilities unchanged.
 */
using System;
using GCS.GCSBase.GeneticAlgorithm;
using GCS.GCSBase;
using GCS.GCSBase.Helpers;

namespace GCS.sGCS
{
     [Serializable]
    public class sGCSGA : GCSBase.GeneticAlgorithm.GA
    {

        public sGCSGA(GCSBase.Grammar grammar, Settings settings)
            : base(grammar, settings)
        {}

        protected override void adjustRulesAfterCrossover()
        {
            double pr = ((sRule)firstGenerated).Probability;
            ((sRule)firstGenerated).Probability = ((sRule)secondGenerated).Probability;
            ((sRule)secondGenerated).Probability = pr;
            RulesOperations.NormalizeGrammar((sGCSGrammar)grammar);
        }

        protected override void adjustRulesAfterMutation(Rule ruleToAdjust)
        {

        }

        protected override void adjustRulesAfterInverse(Rule ruleToAdjust)
        {
            ((sRule)ruleToAdjust).Probability = 1 - ((sRule)ruleToAdjust).Probability;
            RulesOperations.NormalizeGrammar((sGCSGrammar)grammar);
        }
    }
}
