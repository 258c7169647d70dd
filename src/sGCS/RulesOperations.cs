using System.Collections.Generic;
using GCS.GCSBase;
using GCS.GCSBase.CYK;
using GCS.GCSBase.Helpers;
using GCS.General;
using GCS.InputData;
using GCS.ROC;
using GCS.sGCS.CYKPlus;
using GCS.Visualisation;

namespace GCS.sGCS
{
    internal class RulesOperations
    {
        /// <summary>
        /// Rescales every rule with this left-hand symbol so their probabilities sum to 1, e.g. 0.2
        /// and 0.6 become 0.25 and 0.75; rules whose probabilities are all zero share 1 equally. If
        /// no rule has this left symbol, the second loop does nothing.
        /// </summary>
        public static void NormalizeRules(sGCSGrammar grammar, Symbol left)
        {
            double probabilitySum = 0;
            int count = 0;
            foreach (sRule rule in grammar.Rules)
            {
                if (rule.Left == left)
                {
                    probabilitySum += rule.Probability;
                    count++;
                }
            }

            foreach (sRule rule in grammar.Rules)
            {
                if (rule.Left == left)
                {
                    rule.Probability = probabilitySum > 0 ? rule.Probability / probabilitySum : 1.0 / count;
                }
            }
        }


        /// <summary>
        /// Normalizes each symbol's rule group on its own, so after this call every left-hand
        /// symbol's rules form a probability distribution.
        /// </summary>
        public static void NormalizeGrammar(sGCSGrammar grammar)
        {
            for (int i = 0; i < grammar.Symbols.Count; i++)
            {
                NormalizeRules(grammar, grammar.Symbols[i]);
            }
        }

        public static void CorrectNonProductive(sGCSGrammar grammar)
        {
            HashSet<Symbol> prodSymbols = new HashSet<Symbol>();
            HashSet<sRule> prodRules = new HashSet<sRule>();

            foreach (sRule rule in grammar.Rules)
            {
            }
        }

        /// <summary>
        /// Turns fitness into probability in two stages: first a share of the total fitness over
        /// all rules (0 when every fitness is 0), then renormalized within each left-hand symbol.
        /// </summary>
        public static void EstimateProbability(sGCSGrammar grammar)
        {
            double fitnessSum = 0;

            foreach (sRule rule in grammar.Rules)
            {
                fitnessSum += rule.Fitness;
            }

            foreach (sRule rule in grammar.Rules)
            {
                rule.Probability = fitnessSum > 0 ? rule.Fitness / fitnessSum : 0;
            }

            // Without this pass the probabilities would sum to 1 over the whole grammar rather
            // than per left-hand symbol.
            NormalizeGrammar(grammar);
        }
    }
}
