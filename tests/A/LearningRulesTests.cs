/*
 * Checks the learners' rules on grammars built by hand. It covers how CYK parsing credits rules
 * and turns that into fitness, how crowding admits and replaces rules, how correction prunes a
 * grammar, when lock handling removes a rule, how a generated grammar is taken in, and how the
 * stochastic and fuzzy parsers score a word. Build adds symbols by character ('$' as start, lower
 * case as terminal, the rest as nonterminals), then any rules. R parses a rule string against
 * symbols already added, so symbols must come first, and Find needs exactly one rule with the
 * given text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GCS;
using GCS.fGCS;
using GCS.fGCS.SNorms;
using GCS.fGCS.TNorms;
using GCS.GCSBase;
using GCS.GCSBase.CYK;
using GCS.Generator;
using GCS.InputData;
using GCS.Visualisation;
using Xunit;

namespace Tests.A
{
    public class LearningRulesTests
    {
        private static Grammar Build(Grammar grammar, string symbols, params Rule[] rules)
        {
            foreach (char c in symbols)
                grammar.AddSymbol(new Symbol(c, c == '$' ? SymbolType.stStart : char.IsLower(c) ? SymbolType.stTerminal : SymbolType.stNonterminal));
            foreach (Rule rule in rules)
                grammar.AddRule(rule);
            return grammar;
        }

        private static Rule R(Grammar grammar, string rule)
        {
            return new Rule(rule, grammar.Symbols);
        }

        private static Rule Find(Grammar grammar, string rule)
        {
            return grammar.Rules.Single(r => r.ToString() == rule);
        }

        [Fact]
        public void ParsingCountsUsesProfitsAndDebtsAlongTheDerivationAndFitnessFollowsThem()
        {
            Settings settings = new Settings();
            Grammar grammar = Build(new Grammar(settings), "$ABCab");
            foreach (string rule in new[] { "$->AB", "$->BA", "C->AB", "A->a", "B->b" })
                grammar.AddRule(R(grammar, rule));
            CYK cyk = new CYK(settings);

            SingleExampleEvaluation ab = cyk.CYKResult("ab", grammar, true);
            // For the two-symbol word ab, cell [1, 0] must hold $->AB as its only rule.
            Assert.Equal(new[] { "$->AB" }, ab.RulesTable[1, 0].Select(cr => cr.ToString()));
            // The false flag marks ba as a negative, so the rules in its derivation collect
            // invalid uses and debt.
            cyk.CYKResult("ba", grammar, false);
            // Fitness comes from the collected counts. A->a sits a level below the top in both
            // parses, so it gets 0.5 profit, 0.5 debt and fitness 0.5, while C->AB is never used
            // and also ends at 0.5.
            grammar.RulesContainer.CountFitess();

            // rule: proper and invalid uses, profit, debt (1 at the top, halved a level down), fitness
            var expected = new Dictionary<string, double[]> {
                { "$->AB", new[] { 1, 0, 1, 0, 1.0 } }, { "$->BA", new[] { 0, 1, 0, 1, 0.0 } },
                { "A->a", new[] { 1, 1, 0.5, 0.5, 0.5 } }, { "C->AB", new[] { 0, 0, 0, 0, 0.5 } } };
            foreach (var e in expected)
            {
                Rule rule = Find(grammar, e.Key);
                Assert.Equal(e.Value, new[] { rule.UsagesInProperParsing, rule.UsagesInInvalidParsing, rule.Profit, rule.Debt, rule.Fitness });
            }
        }

        [Theory]
        [InlineData(CrowdingType.Standard)]
        [InlineData(CrowdingType.Simplified)]
        public void CrowdingReplacesTheLeastFitRuleOnceThePopulationIsFull(CrowdingType crowding)
        {
            // With a population of 3, the first three rules fill it, and the fourth must replace
            // one.
            Settings settings = new Settings { nonTerminalProductionsNumber = 3, crowdingPopulation = 3, reversedRouletteRuleCount = 1, crowdingType = crowding };
            Grammar grammar = Build(new Grammar(settings), "$ABC");
            Iteration iteration = new Iteration();
            grammar.setIteration(iteration);
            foreach (var rule in new Dictionary<string, double> { { "A->BC", 0.2 }, { "$->AB", 0.1 }, { "B->CA", 0 } })
            {
                Assert.True(grammar.RulesContainer.addWithCrowding(R(grammar, rule.Key)));
                // Fitness is set after each rule is added, so the least fit rule is B->CA with 0.
                Find(grammar, rule.Key).Fitness = rule.Value;
            }
            // The iteration records the rules, so a replacement can be logged in its Removed list.
            iteration.addRules(grammar.Rules.ToList());

            // A rule already present is refused and replaces nothing.
            Assert.False(grammar.RulesContainer.addWithCrowding(R(grammar, "$->AB")));
            // C->CB is new, so it goes in, and B->CA, the least fit, is logged as removed by
            // crowding.
            Assert.True(grammar.RulesContainer.addWithCrowding(R(grammar, "C->CB")));

            Assert.Equal(new[] { "$->AB", "A->BC", "C->CB" }, grammar.Rules.Select(r => r.ToString()).OrderBy(r => r, StringComparer.Ordinal));
            Assert.Equal(new[] { "B->CA" }, iteration.Removed.Where(r => r.Crowding).Select(r => r.Rule.ToString()));
        }

        [Fact]
        public void CorrectionKeepsTheGrammarThatDerivesFromTheStartAndDropsTheRest()
        {
            Settings settings = new Settings();
            global::GCS.GCS.GCS learner = new global::GCS.GCS.GCS(settings);
            Grammar grammar = Build(learner.getGrammar(), "$ACDEFGHa");
            foreach (string rule in new[] { "$->CD", "C->AA", "D->AA", "A->a", "E->AA", "F->GH" })
                grammar.AddRule(R(grammar, rule));
            // E is kept aside so a rule can be built on it after correction.
            Symbol e = grammar.Symbols.Single(s => s.Value == 'E');

            // E->AA is not reachable from $, and F->GH uses G and H, which have no rules.
            // Correction drops both rules, along with the symbols no kept rule uses.
            grammar.correctGrammar();

            Assert.Equal(new[] { "$->CD", "A->a", "C->AA", "D->AA" }, grammar.Rules.Select(r => r.ToString()).OrderBy(r => r, StringComparer.Ordinal));
            Assert.Equal("$ACDa", string.Concat(grammar.Symbols.Select(s => s.Value)));
            // The kept rules still parse aaaa through $->CD, C->AA and D->AA.
            Assert.True(new CYK(settings).CYKResult("aaaa", grammar, false).MParsed);

            // Covering and mutation still draw E, which correction took out of Symbols; a saved
            // grammar lists it and loads back.
            Rule back = R(grammar, "D->AA");
            back.Left = e;
            grammar.AddRule(back);
            string file = System.IO.Path.GetTempFileName();
            new GCSSaveManager(learner).saveToFile(file);
            global::GCS.GCS.GCS loaded = new global::GCS.GCS.GCS(new Settings());
            new GCSSaveManager(loaded).loadFromFile(file);
            Assert.Equal(grammar.Rules.Select(r => r.saveToFileString()).OrderBy(r => r), loaded.getGrammar().Rules.Select(r => r.saveToFileString()).OrderBy(r => r));
        }

        [Fact]
        public void LockRemovalDropsALeastFitRuleOnlyWhenTwoStepsParseAlikeWithNoFalseNegative()
        {
            Settings settings = new Settings { reversedRouletteRuleCount = 1 };
            global::GCS.GCS.GCS learner = new global::GCS.GCS.GCS(settings);
            Grammar grammar = Build(learner.getGrammar(), "$ABab");
            foreach (string rule in new[] { "$->AB", "$->BA", "A->a", "B->b" })
                grammar.AddRule(R(grammar, rule));
            LocalMergedTestData data = new LocalMergedTestData();
            data.getTestData().AddRange(new[] { new TestExample("ab", true), new TestExample("ba", false) });
            learner.setTestData(data);
            // Three iterations are evaluated on one unchanged grammar and data set, so their
            // results match.
            Iteration[] steps = Enumerable.Range(0, 3).Select(i => new Iteration()).ToArray();
            foreach (Iteration step in steps)
            {
                step.addRules(grammar.Rules.ToList());
                learner.evaluateGrammarAndSaveResultsToIteration(step);
            }

            // A false negative in the second step blocks removal, so the grammar keeps all 4
            // rules.
            steps[1].Results.falseNegative = 1;
            Assert.False(learner.handleLockIfOccured(steps[0], steps[1]));
            Assert.Equal(4, grammar.Rules.Count);

            // Steps 0 and 2 match with no false negative, so one rule goes. It is $->BA, used only
            // on the negative ba, and it is logged as removed by selective de-lock.
            Assert.True(learner.handleLockIfOccured(steps[0], steps[2]));
            Assert.DoesNotContain(grammar.Rules, r => r.ToString() == "$->BA");
            Assert.Equal(new[] { "$->BA" }, steps[2].Removed.Where(r => r.SelectiveDeLockRemoved).Select(r => r.Rule.ToString()));
        }

        [Fact]
        public void AGeneratedGrammarKeepsEveryRuleOfOneOrTwoSymbols()
        {
            Settings settings = new Settings();
            // In the generator's format, rules are split by # and sides by *. The three-symbol
            // rule $*AAB is not kept.
            Grammar grammar = new global::GCS.GCS.GCS(settings, RedevLanguageGrammarGenerator.parseStringToCfg("$*AAB#$*AB#A*a#B*b")).getGrammar();

            Assert.Equal(new[] { "$->AB", "A->a", "B->b" }, grammar.Rules.Select(r => r.ToString()).OrderBy(r => r, StringComparer.Ordinal));
            Assert.True(new CYK(settings).CYKResult("ab", grammar, false).MParsed);
        }

        [Fact]
        public void StochasticRulesOfEachLeftSymbolKeepSummingToOneWhenTheirFitnessIsZero()
        {
            // Setting nonUsedRuleFitness to 0 gives every rule that no parse uses a fitness of 0.
            global::GCS.sGCS.sGCS learner = new global::GCS.sGCS.sGCS(new Settings { nonUsedRuleFitness = 0 });
            Grammar grammar = Build(learner.getGrammar(), "$ABCab");
            Func<char, Symbol> s = grammar.charToSymbol;
            sRule[] rules = { new sRule(s('$'), s('A'), s('A'), 0.7), new sRule(s('$'), s('A'), s('B'), 0.3),
                new sRule(s('A'), s('a'), 1), new sRule(s('B'), s('b'), 1), new sRule(s('C'), s('A'), s('B'), 1) };
            // Build with an empty symbol string only adds the rules.
            Build(grammar, "", rules);
            Func<double[]> probabilities = () => rules.Select(r => r.Probability).ToArray();

            // Nothing parsed yet: every fitness is 0.
            learner.refreshRulesParams();
            // Probabilities are shared out per left symbol. With all fitness at 0, $'s two rules
            // get 0.5 each and the single rules of A, B and C get 1.
            Assert.Equal(new[] { 0.5, 0.5, 1, 1, 1 }, probabilities());

            // "ab" uses $->AB, A->a and B->b; $->AA and C->AB, C's only rule, keep fitness 0.
            LocalMergedTestData data = new LocalMergedTestData();
            data.getTestData().Add(new TestExample("ab", true));
            learner.setTestData(data);
            // After ab, $->AB takes all of $'s share, 1 against 0. C->AB stays at 1 as C's only
            // rule.
            learner.benchmarkRun();
            Assert.Equal(new[] { 0.0, 1, 1, 1, 1 }, probabilities());
        }

        // "aa" has two derivations: $->AA (0.6 * 0.5 * 0.5) and $->AB (0.3 * 0.5 * 0.4).
        [Theory]
        [InlineData(sGCSMode.BaumWelch, 0.21)]
        [InlineData(sGCSMode.Viterbi, 0.15)]
        [InlineData(sGCSMode.MinProb, 0.5)]
        public void StochasticParserCombinesDerivationsByItsMode(sGCSMode mode, double expected)
        {
            global::GCS.sGCS.sGCS learner = new global::GCS.sGCS.sGCS(new Settings { sMode = mode });
            Grammar grammar = Build(learner.getGrammar(), "$ABa");
            Func<char, Symbol> s = grammar.charToSymbol;
            Build(grammar, "", new sRule(s('A'), s('a'), 0.5), new sRule(s('B'), s('a'), 0.4),
                new sRule(s('$'), s('A'), s('A'), 0.6), new sRule(s('$'), s('A'), s('B'), 0.3));

            // BaumWelch sums the two derivations, 0.15 + 0.06 = 0.21, while Viterbi takes the
            // larger, 0.15.
            SingleExampleEvaluation result = learner.getCYK().CYKResult("aa", grammar, false);

            // MParam is compared to 10 decimal places.
            Assert.Equal(expected, (double)result.MParam, 10);
            Assert.True(result.MParsed);
        }

        // "aa": $->AA gives T(T(0.9, 1), 1), $->AB gives T(T(0.7, 1), 0.6); the S-norm joins them.
        [Theory]
        [InlineData(typeof(MinimalTNorm), typeof(MaxSNorm), 0.9)]
        [InlineData(typeof(ProdTNorm), typeof(SumSNorm), 0.942)]
        [InlineData(typeof(LukTNorm), typeof(LukSNorm), 1.0)]
        [InlineData(typeof(DrasticTNorm), typeof(DrasticSNorm), 0.9)]
        public void FuzzyParserJoinsMembershipsByItsNorms(Type tNorm, Type sNorm, double expected)
        {
            // The norms are made from the InlineData types, so each needs a public parameterless
            // constructor.
            FGCS learner = new FGCS(new Settings { tNorm = (TNorm)Activator.CreateInstance(tNorm), sNorm = (SNorm)Activator.CreateInstance(sNorm) });
            Grammar grammar = Build(learner.getGrammar(), "$ABa");
            Func<char, Symbol> s = grammar.charToSymbol;
            Build(grammar, "", new fRule(s('A'), s('a'), null, 1.0), new fRule(s('B'), s('a'), null, 0.6),
                new fRule(s('$'), s('A'), s('A'), 0.9), new fRule(s('$'), s('A'), s('B'), 0.7));

            // Traced with the usual norm definitions. Min/max gives max(0.9, 0.6) = 0.9.
            // Product/sum gives 0.9 and 0.42, joined as 0.9 + 0.42 - 0.378 = 0.942. Łukasiewicz
            // gives 0.9 and 0.3, whose capped sum is 1. Drastic gives 0.9 and 0, and the drastic
            // S-norm of 0.9 with 0 is 0.9.
            Assert.Equal(expected, (double)learner.getCYK().CYKResult("aa", grammar, false).MParam, 10);
        }
    }
}
