/*
 * Checks that covering in the CYK parser adds rules until a positive word that failed to parse
 * then parses. It also checks that a benchmark run of each of the GCS, sGCS and fGCS learners
 * leaves the grammar's rules as they were. Finally, it checks that each genetic-algorithm rule
 * selector returns only rules from the set it is given, with the bias its kind implies.
 */
using System.Collections.Generic;
using System.Linq;
using GCS;
using GCS.GCSBase;
using GCS.GCSBase.CYK;
using GCS.GCSBase.GeneticAlgorithm.GARuleSelection;
using GCS.InputData;
using GCS.Visualisation;
using Xunit;

namespace Tests.A
{
    public class CoveringAndSelectionTests
    {
        [Fact]
        public void CoveringAddsRulesSoThatAnUnparsedPositiveExampleParses()
        {
            // No random initial rules are asked for, so the grammar starts with its two terminals
            // and no rules, as the first checks confirm.
            Settings settings = new Settings { agressiveCoveringProbability = 1, nonTerminalSymbolsNumber = 4, initializeWithRandomRules = false };
            Grammar grammar = new GCS.GCS.GCSGrammar(settings);
            grammar.AddSymbol(new Symbol('a', SymbolType.stTerminal));
            grammar.AddSymbol(new Symbol('b', SymbolType.stTerminal));
            grammar.InitGrammar(null);
            CYK cyk = new CYK(settings);
            cyk.setIteration(new Iteration());

            Assert.False(cyk.CYKResult("aabab", grammar, false).MParsed);
            Assert.Empty(grammar.Rules);

            // The third argument turns covering on. This run's own result is not checked, only
            // that it leaves rules behind with which the same word then parses without covering.
            cyk.CYKResult("aabab", grammar, true);
            Assert.NotEmpty(grammar.Rules);
            Assert.True(cyk.CYKResult("aabab", grammar, false).MParsed);
        }

        /// <summary>
        /// Benchmarks only measure: no covering, not even of a terminal no rule derives yet.
        /// </summary>
        [Theory]
        [InlineData("GCS")]
        [InlineData("sGCS")]
        [InlineData("fGCS")]
        public void TheBenchmarkAddsNoRules(string algorithm)
        {
            Settings settings = new Settings();
            GCS.GCS.GCSBase learner = algorithm == "GCS" ? new GCS.GCS.GCS(settings)
                : algorithm == "sGCS" ? (GCS.GCS.GCSBase)new GCS.sGCS.sGCS(settings) : new GCS.fGCS.FGCS(settings);
            LocalMergedTestData data = new LocalMergedTestData();
            data.getTestData().Add(new TestExample("ab", true));
            learner.setTestData(data);
            learner.resetGrammar();
            int rules = learner.getGrammar().Rules.Count;

            // Each learner must report its single positive example as a false negative and still
            // have the rule count taken before the run.
            Assert.Equal(1, learner.benchmarkRun().falseNegative);
            Assert.Equal(rules, learner.getGrammar().Rules.Count);
        }

        [Theory]
        [InlineData(GASelectionType.RANDOM)]
        [InlineData(GASelectionType.ROULETTE)]
        [InlineData(GASelectionType.TOURNAMENT)]
        public void EachSelectorPicksFromTheRulesItIsGiven(GASelectionType type)
        {
            Symbol s = new Symbol('$', SymbolType.stStart), a = new Symbol('A', SymbolType.stNonterminal);
            HashSet<Rule> rules = new HashSet<Rule> { new Rule(s, a, a) { Fitness = 0.2 }, new Rule(a, s, a) { Fitness = 0.9 }, new Rule(a, a, a) { Fitness = 0 } };
            GARuleSelector selector = GARuleSelector.getGARuleSelector(type, new Settings { ts = 60 });
            // If the random picks are uniform, the chance that one of the three rules never comes
            // up in 200 draws is below 3·(2/3)^200, about 2e-35.
            List<Rule> picked = Enumerable.Range(0, 200).Select(i => selector.select(rules)).ToList();

            Assert.All(picked, rule => Assert.Contains(rule, rules));
            if (type == GASelectionType.TOURNAMENT)
                Assert.All(picked, rule => Assert.Equal(0.9, rule.Fitness));
            if (type == GASelectionType.ROULETTE)
                Assert.DoesNotContain(picked, rule => rule.Fitness == 0);
            if (type == GASelectionType.RANDOM)
                Assert.Equal(3, picked.Distinct().Count());
        }
    }
}
