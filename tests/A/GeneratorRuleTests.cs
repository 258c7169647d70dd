using System;
using System.Collections.Generic;
using System.Linq;
using GCS;
using GCS.Generator;
using Xunit;
using static GCS.Generator.RedevLanguageGrammarGenerator;

namespace Tests.A
{
    /// <summary>
    /// The rules the generator jobs rest on: reading rules, the count check, the random grammar,
    /// the conversion to Chomsky normal form, the Levenshtein distance and the Omphalos indicator.
    /// </summary>
    public class GeneratorRuleTests
    {
        /// <summary>
        /// The words of at most maxLength symbols that the start symbol derives.
        /// </summary>
        private static HashSet<string> Words(GeneratorCFG cfg, int maxLength)
        {
            var words = cfg.rules.Select(rule => rule.getLeftSymbol()).Distinct().ToDictionary(symbol => symbol, symbol => new HashSet<string>());
            for (bool grown = true; grown;)
            {
                grown = false;
                foreach (GeneratorRule rule in cfg.rules)
                {
                    IEnumerable<string> made = new[] { "" };
                    foreach (GeneratorSymbol symbol in rule.getRightSymbols())
                    {
                        string[] parts = symbol.isTerminal() ? new[] { symbol.ToString() } : words.ContainsKey(symbol) ? words[symbol].ToArray() : new string[0];
                        made = made.SelectMany(prefix => parts.Select(part => prefix + part)).Where(word => word.Length <= maxLength).ToList();
                    }
                    foreach (string word in made)
                        grown |= words[rule.getLeftSymbol()].Add(word);
                }
            }
            return words[cfg.startSymbol];
        }

        [Fact]
        public void ParseStringToCfgReadsTheRulesAndSkipsMalformedOnes()
        {
            GeneratorCFG cfg = parseStringToCfg("$*aB#B*b#xy#AB*a#B*$b");

            Assert.Equal(new[] { "$ → aB", "B → b", "B → $b" }, cfg.rules.Select(rule => rule.printRule()));
            Assert.Equal(SymbolType.stStart, cfg.startSymbol.Type);
            Assert.Same(cfg.startSymbol, cfg.rules[2].getRightSymbols()[0]);
            Assert.Equal("ab", string.Concat(cfg.terminalSymbols.Select(symbol => symbol.Value).OrderBy(c => c)));
            Assert.Equal("$B", string.Concat(cfg.nonTerminalSymbols.Select(symbol => symbol.Value).OrderBy(c => c)));
            // White space around a rule is read past; a terminal on the left is skipped like other malformed rules.
            cfg = parseStringToCfg("$*aB# B*b#b*a#B*$b\n");
            Assert.Equal(new[] { "$ → aB", "B → b", "B → $b" }, cfg.rules.Select(rule => rule.printRule()));
            Assert.Equal("ab", string.Concat(cfg.terminalSymbols.Select(symbol => symbol.Value).OrderBy(c => c)));
        }

        [Theory]
        [InlineData(1, 1, 2, 1, 3, 2, true)]
        [InlineData(0, 0, 10, 0, 1, 3, false)] // 10 terminal pairs need more than 1 x 3 x 3
        [InlineData(0, 0, 8, 0, 4, 2, false)]  // 2 x 4 pairs leave left sides hanging with 1 slot
        [InlineData(0, 5, 1, 0, 1, 2, false)]  // t N t rules: 5 > 1 x 2 x 1 x 2
        [InlineData(0, 0, 1, 9, 1, 2, false)]  // tN / Nt rules: 9 > 2 x 2 x 1 x 1
        [InlineData(9, 0, 1, 0, 2, 1, false)]  // NN rules: 9 > 2 x 2 x 2
        public void AreParamsOkChecksThatTheCountsFitTheSymbols(int branch, int parenthesisWith, int parenthesisWithout, int iterative, int nonTerminals, int terminals, bool ok)
        {
            Assert.Equal(ok, new RedevLanguageGrammarGenerator(branch, parenthesisWith, parenthesisWithout, iterative, nonTerminals, terminals, "unused").areParamsOk());
        }

        [Theory]
        [InlineData(3, 2, 4, 3, 5, 2)]
        public void GeneratedGrammarHasEachCountedRuleOnceAndAtMostTheCountedSymbols(int branch, int parenthesisWith, int parenthesisWithout, int iterative, int nonTerminals, int terminals)
        {
            string folder = RunFolder.NewTempFolder();
            for (int run = 0; run < 20; run++)
            {
                RedevLanguageGrammarGenerator generator = new RedevLanguageGrammarGenerator(branch, parenthesisWith, parenthesisWithout, iterative, nonTerminals, terminals, folder);
                generator.generateLanguage();
                List<GeneratorRule> rules = generator.mCFG.rules;

                Assert.Equal(branch + parenthesisWith + parenthesisWithout + iterative, rules.Count);
                Assert.All(rules, rule => Assert.Single(rules, other => other.Equals(rule)));
                Assert.InRange(generator.mCFG.nonTerminalSymbols.Count, 1, nonTerminals);
                Assert.InRange(generator.mCFG.terminalSymbols.Count, 1, terminals);
                Assert.All(rules.SelectMany(rule => rule.getRightSymbols()).Where(symbol => symbol.isNonterminal()),
                    symbol => Assert.Contains(rules, rule => rule.getLeftSymbol().Equals(symbol)));
            }
        }

        [Theory]
        [InlineData("$*aB#B*b#B*$b")]          // a^n b^n; B -> b is not B's only rule
        [InlineData("$*Ab#A*b#A*c")]           // {bb, cb}
        [InlineData("$*abcA#A*d#A*dA")]        // a long rule: abc d+
        [InlineData("$*A#$*cA#A*B#A*cA#B*b#B*aB")]  // a chain of unit rules (and a rule $ gets twice): c* a* b
        public void CnfConversionKeepsTheLanguage(string rules)
        {
            GeneratorCFG cfg = parseStringToCfg(rules);
            GeneratorCFG cnf = new CNFConverter(cfg).convert();

            Assert.All(cnf.rules, rule => Assert.True(rule.getRightSymbols().Count == 1 && rule.getRightSymbols()[0].isTerminal()
                || rule.getRightSymbols().Count == 2 && rule.getRightSymbols().All(symbol => symbol.isNonterminal()), rule.printRule()));
            Assert.Equal(cnf.rules.Count, cnf.rules.Count(rule => cnf.rules.Count(other => other.Equals(rule)) == 1));
            HashSet<string> words = Words(cfg, 8);
            Assert.NotEmpty(words);
            Assert.Equal(words.OrderBy(word => word), Words(cnf, 8).OrderBy(word => word));
        }

        [Theory]
        [InlineData("ab", "ba", 5, 1)]
        [InlineData("ca", "abc", 5, 3)]
        [InlineData("abc", "xyz", 2, int.MaxValue)]
        public void DamerauLevenshteinDistanceCountsEditsAndAdjacentSwapsUpToTheThreshold(string source, string target, int threshold, int distance)
        {
            Assert.Equal(distance, NegativeLevensteinTestSetGenerator.DamerauLevenshteinDistance(source, target, threshold));
        }

        [Fact]
        public void OmphalosIndicatorSumsTheShortestWordThatForcesEachRule()
        {
            // a^n b^n in CNF. Forcing words: ab for $ -> AB, A -> a, B -> b; aabb for B -> $C, C -> b.
            // s = 3 x (2x2-2) + 2 x (2x4-2) = 18, and log2((s+1)^3 + (s+1) x 2 terminals) = log2(6897).
            Assert.Equal(Math.Log(6897, 2), new OmphalosIndicator(parseStringToCfg("$*AB#B*b#B*$C#A*a#C*b")).getOmphalosIndicator(), 9);
            // aa parses both with $ -> AA and with $ -> AB, so no word forces $ -> AA (each other rule has one).
            Assert.True(double.IsNaN(new OmphalosIndicator(parseStringToCfg("$*AA#$*AB#$*CB#A*a#B*a#B*b#C*c")).getOmphalosIndicator()));
        }
    }
}
