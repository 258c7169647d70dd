/*
 * Extends the grammar with rule probabilities. InitGrammar gives each rule built by the base a
 * random probability and then normalizes per left-hand symbol; adjustParameters re-derives
 * probabilities from rule fitness. Rules created later by getRuleRandNonTerminalRule get a random
 * probability in [0, 1) that is not normalized at creation.
 */
using System;
using System.Collections.Generic;
using GCS.GCSBase;
using GCS.GCSBase.Helpers;
using GCS.General;
using GCS.InputData;

namespace GCS.sGCS
{
     [Serializable]
    class sGCSGrammar : GCSBase.Grammar
    {
        Random r;

        public sGCSGrammar(Settings settings) : 
            base(settings)
        {
            r = new Random();
        }


        public override void InitGrammar(TestData data) {
            Random rnd = new Random();
            
            base.InitGrammar(data);
            foreach (sRule rule in Rules)
            {
                rule.Probability = rnd.NextDouble();
            }
            RulesOperations.NormalizeGrammar(this);
        }

        public override void adjustParameters()
        {
            RulesOperations.EstimateProbability(this);
        }


        protected override Rule getRuleRandNonTerminalRule(Symbol left, Symbol right1, Symbol right2)
        {
            return new sRule(left, right1, right2, r.NextDouble());
        }

        public override Rule getRuleFromString(string ruleString, List<Symbol> symbols)
        {
            return new sRule(ruleString, symbols);
        }

    }
}
