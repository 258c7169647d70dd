/*
 * Builds the classic grammar-learning variant by giving the shared learning loop in GCSBase a
 * plain grammar, CYK parser and genetic algorithm. The second constructor also fills the grammar
 * from a generator's context-free grammar. setSettings creates fresh components each time it runs,
 * so grammar content added before a later setSettings call is not carried over.
 */
using System;
using System.Collections.Generic;
using GCS.GCSBase;
using GCS.GCSBase.CYK;
using GCS.GCSBase.GeneticAlgorithm;
using GCS.fGCS;
using GCS.Visualisation;

namespace GCS.GCS
{
    public class GCS : GCSBase
    {
        private GCSCYK gcsCYK;
        private GCSGrammar gcsGrammar;
        private GCSGA gcsGA;

        public GCS(Settings settings)
        {
            setSettings(settings);
        }

        /// <summary>
        /// The chained constructor runs first, so the grammar exists before symbols are added. All
        /// symbols are added before any rule, nonterminals before terminals, so every rule can
        /// refer to symbols already present. A rule with one right-hand symbol becomes a
        /// single-symbol rule; one with two becomes a binary rule.
        /// </summary>
        public GCS(Settings settings, Generator.RedevLanguageGrammarGenerator.GeneratorCFG cfg)
            : this(settings)
        {
            foreach (Generator.RedevLanguageGrammarGenerator.GeneratorSymbol symbol in cfg.nonTerminalSymbols)
            {
                getGrammar().AddSymbol(symbol);
            }

            foreach (Generator.RedevLanguageGrammarGenerator.GeneratorSymbol symbol in cfg.terminalSymbols)
            {
                getGrammar().AddSymbol(symbol);
            }

            foreach (Generator.RedevLanguageGrammarGenerator.GeneratorRule rule in cfg.rules)
            {
                List<Generator.RedevLanguageGrammarGenerator.GeneratorSymbol> symbols = rule.getRightSymbols();
                Rule newRule = null;
                if (symbols.Count == 1)
                    newRule = new Rule(rule.getLeftSymbol(), symbols[0]);
                else if (symbols.Count == 2)
                    newRule = new Rule(rule.getLeftSymbol(), symbols[0], symbols[1]);

                // A rule of unsupported length is skipped; the rules after it are still added.
                if (newRule == null)
                    continue;

                getGrammar().AddRule(newRule);
            }
        }

        /// <summary>
        /// The base call must come first because it creates workingCopySettings, which all three
        /// components receive. The grammar is built before the GA because the GA constructor takes
        /// it.
        /// </summary>
        public override void setSettings(Settings settings)
        {
            base.setSettings(settings);
            gcsGrammar = new GCSGrammar(workingCopySettings);
            gcsGA = new GCSGA(gcsGrammar, workingCopySettings);
            gcsCYK = new GCSCYK(workingCopySettings);
        }

        public override Grammar getGrammar()
        {
            return gcsGrammar;
        }

        public override CYKBase getCYK()
        {
            return gcsCYK;
        }

        public override GA getGA()
        {
            return gcsGA;
        }
    }

    [Serializable]
    public class GCSCYK : CYK
    {
        public GCSCYK(Settings settings)
            : base(settings)
        {
        }
    }

    [Serializable]
    public class GCSGA : GA
    {
        public GCSGA(Grammar grammar, Settings settings)
            : base(grammar, settings)
        {
        }
    }

    [Serializable]
    public class GCSGrammar : Grammar
    {
        public GCSGrammar(Settings settings)
            : base(settings)
        {
        }

        /// <summary>
        /// Random binary rules in this variant are plain rules with no extra value attached.
        /// </summary>
        protected override Rule getRuleRandNonTerminalRule(Symbol left, Symbol right1, Symbol right2)
        {
            return new Rule(left, right1, right2);
        }

        public override Rule getRuleFromString(string ruleString, List<Symbol> symbols)
        {
            return new Rule(ruleString, symbols);
        }
    }
}
