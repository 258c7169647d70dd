/*
 * Builds a grammar for a^n b^n in Chomsky normal form, runs CYK over words inside and outside that
 * language, and checks each verdict and the counts the grammar keeps of them.
 */
using System.Collections.Generic;
using GCS;
using GCS.GCSBase;
using GCS.GCSBase.CYK;
using GCS.Visualisation;
using Xunit;

namespace Tests.A
{
    public class ParserTests
    {
        [Fact]
        public void ClassicParserAcceptsExactlyTheGrammarsWords()
        {
            // $->AB | AC, C->$B, A->a, B->b : a^n b^n
            Settings settings = new Settings();
            Grammar grammar = new Grammar(settings);
            foreach (string rule in new[] { "$->AB", "$->AC", "C->$B", "A->a", "B->b" })
                grammar.AddRule(new Rule(rule, Symbols));
            Symbols.ForEach(grammar.AddSymbol);
            CYK cyk = new CYK(settings);
            foreach (string word in new[] { "ab", "aabb", "aaabbb" })
                Assert.True(cyk.CYKResult(word, grammar, false).MParsed, word);
            foreach (string word in new[] { "a", "ba", "abab", "aab", "aabbb" })
                Assert.False(cyk.CYKResult(word, grammar, false).MParsed, word);
            // The grammar counts verdicts: three accepted words and five rejected ones give these
            // sums.
            Assert.Equal(3, grammar.TruePositive + grammar.FalsePositive);
            Assert.Equal(5, grammar.TrueNegative + grammar.FalseNegative);
        }

        private readonly List<Symbol> Symbols = new List<Symbol> {
            new Symbol('$', SymbolType.stStart), new Symbol('A', SymbolType.stNonterminal), new Symbol('B', SymbolType.stNonterminal),
            new Symbol('C', SymbolType.stNonterminal), new Symbol('a', SymbolType.stTerminal), new Symbol('b', SymbolType.stTerminal) };
    }
}
