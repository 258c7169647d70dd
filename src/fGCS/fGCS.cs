/*
 * Supplies the fuzzy variant's rule, grammar and GA. fRule carries a membership value that the
 * fuzzy parser combines through t-norms and s-norms, and it can save itself as text and be parsed
 * back from it. FGCSGrammar creates fRules, giving random binary rules a random membership, and
 * holds the parsing threshold that the parser compares results against. FGCSGA keeps memberships
 * consistent after crossover and inversion, using the rules the base GA has just produced.
 */
using System;
using System.Collections.Generic;
using GCS.GCSBase;
using GCS.GCSBase.CYK;
using GCS.GCSBase.GeneticAlgorithm;

namespace GCS.fGCS
{
    public class FGCSGA : GA
    {
        public FGCSGA(Grammar grammar, Settings settings)
            : base(grammar, settings)
        {

        }

        /// <summary>
        /// The base GA sets firstGenerated and secondGenerated, and both must be fRules.
        /// Memberships 0.2 and 0.6 become 0.4 for both rules.
        /// </summary>
        protected override void adjustRulesAfterCrossover()
        {
            // both generated rules get the average membership
            ((fRule)firstGenerated).Membership = (((fRule)secondGenerated).Membership + ((fRule)firstGenerated).Membership) / 2;
            ((fRule)secondGenerated).Membership = ((fRule)firstGenerated).Membership;
        }

        /// <summary>
        /// Mutation leaves the rule's membership as it was.
        /// </summary>
        protected override void adjustRulesAfterMutation(Rule ruleToAdjust)
        {
              
        }

        /// <summary>
        /// Membership m becomes 1 - m, so 0.3 turns into 0.7.
        /// </summary>
        protected override void adjustRulesAfterInverse(Rule ruleToAdjust)
        {
            ((fRule)ruleToAdjust).Membership = 1.0 - ((fRule)ruleToAdjust).Membership;
        }
    }

    [Serializable]
    class FGCSGrammar : Grammar
    {
        private Random r;
        /// <summary>
        /// Copied from settings.fThreshold only in the constructor. FGCSCYK.isParsed reads it
        /// through ParsingThreshold.
        /// </summary>
        private double parsingThreshold;

        public FGCSGrammar(Settings settings)
            : base(settings)
        {
            parsingThreshold = settings.fThreshold;
            r = new Random();
        }

        public double ParsingThreshold
        {
            get { return parsingThreshold; }
            set { parsingThreshold = value; }
        }

        /// <summary>
        /// Does nothing here, so in this variant refreshRulesParams only recounts fitness.
        /// </summary>
        public override void adjustParameters()
        {
            return;
        }

        protected override Rule getRuleRandNonTerminalRule(Symbol left, Symbol right1, Symbol right2)
        {
            // The membership comes from Random.NextDouble, in the range [0, 1).
            return new fRule(left, right1, right2, r.NextDouble());
        }

        public override Rule getRuleFromString(string ruleString, List<Symbol> symbols)
        {
            return new fRule(ruleString, symbols);
        }
    }

    [Serializable]
    public class fRule : Rule, ICloneable
    {
        private double membership;

        public double Membership
        {
            get { return membership; }
            set { membership = value; }
        }

        public double Fitness
        {
            get { return membership; }
            set { membership = value; }
        }

        public fRule(Symbol left, Symbol right1, Symbol right2, double memb)
            : base(left, right1, right2)
        {
            this.membership = memb;
        }

        /// <summary>
        /// A single-symbol rule built this way starts with full membership 1.
        /// </summary>
        public fRule(Symbol left, Symbol right1)
            : base(left, right1)
        {
            membership = 1;
        }

        public fRule()
            : base()
        { }

        /// <summary>
        /// Reads the format written by saveToFileString, for example "S-&gt;AB M=0.8", where the
        /// part after the first space is split at '=' to give 0.8. Without a space the membership
        /// defaults to 0.5. double.Parse uses the current culture. basicInit runs after all fields
        /// are set.
        /// </summary>
        public fRule(string StringToParse, List<Symbol> symbols)
        {
            Symbol[] parsedSymbols = symbolsFromParsedRule(StringToParse, symbols);
            this.left = parsedSymbols[0];
            this.right1 = parsedSymbols[1];
            this.right2 = parsedSymbols[2];

            string[] strings = StringToParse.Split(new char[] { ' ' });

            if (strings.Length > 1)
            {
                string[] membShards = strings[1].Split(new char[] { '=' });
                this.membership = double.Parse(membShards[1]);
            }
            else
                this.membership = 0.5;

            basicInit();
        }

        public override String saveToFileString()
        {
            // Written as left->right1right2 followed by " M=" and the membership in the current
            // culture's number format.
            return left + "->" + right1 + (right2 != null ? right2.ToString() : "") + " M=" + membership;
        }

        public override Object Clone()
        {
            // The copy receives only the three symbols and the membership.
            return new fRule(left, right1, right2, membership);
        }

        public override List<string> getDescriptionStrings()
        {
            List<String> strings = base.getDescriptionStrings();
            strings.Add("membership (M): " + membership);
            return strings;
        }

        /// <summary>
        /// The base computation runs first, then its fitness is replaced by a weighted mean of two
        /// memberships. The first is taken of proper minus invalid usages, and the second of profit
        /// minus debt, both through fertilityMembershipFunction. With weights 1 and 1 and
        /// memberships 0.4 and 0.8, fitness is 0.6.
        /// </summary>
        public override void CountFitess(double ff_max, double ff_min, Settings settings)
        {
            base.CountFitess(ff_max, ff_min, settings);

            double ff_classicTmp = settings.fertilityMembershipFunction.getMembership(usagesInProperParsing - usagesInInvalidParsing);
            double ff_fertilityTmp = settings.fertilityMembershipFunction.getMembership(profit - debt);

            fitness = (settings.weightClassicFitness * ff_classicTmp + settings.weightFertilityFitness * ff_fertilityTmp) / (settings.weightClassicFitness + settings.weightFertilityFitness);
            
        }
    }
}
