using System;
using System.Collections.Generic;
using System.Linq;
using GeneratorSymbol = GCS.Generator.RedevLanguageGrammarGenerator.GeneratorSymbol;

namespace GCS.GCSBase.Helpers
{
    /// <summary>
    /// Random draws shared by the learners and generators, and word helpers of the generator.
    /// </summary>
    public static class Utils
    {
        private static readonly Random random = new Random();

        /// <summary>
        /// A number in [0, n).
        /// </summary>
        public static int randomInteger(int n)
        {
            lock (random) return random.Next(n);
        }

        /// <summary>
        /// A number in [0, 1).
        /// </summary>
        public static double randomDouble()
        {
            lock (random) return random.NextDouble();
        }

        /// <summary>
        /// A number in [0, max).
        /// </summary>
        public static double randomDouble(double max)
        {
            return randomDouble() * max;
        }

        /// <summary>
        /// True with probability p.
        /// </summary>
        public static bool throwADice(double p)
        {
            return randomDouble() < p;
        }

        public static bool randomBool()
        {
            return randomInteger(2) == 1;
        }

        public static T getRandomListElement<T>(List<T> list)
        {
            return list[randomInteger(list.Count)];
        }

        /// <summary>
        /// Each entry holds the words one right-side symbol produces; the result is every word made
        /// by choosing one word per entry and joining them in order.
        /// </summary>
        public static List<List<GeneratorSymbol>> generateCombinations(List<List<List<GeneratorSymbol>>> wordsPerSymbol)
        {
            List<List<GeneratorSymbol>> combinations = new List<List<GeneratorSymbol>> { new List<GeneratorSymbol>() };
            foreach (List<List<GeneratorSymbol>> words in wordsPerSymbol)
            {
                combinations = combinations.SelectMany(prefix => words.Select(word => prefix.Concat(word).ToList())).ToList();
            }
            return combinations;
        }

        public static string generatorSymbolsListToString(List<GeneratorSymbol> symbols)
        {
            return string.Concat(symbols.Select(symbol => symbol.ToString()));
        }
    }
}
