/*
 * Builds negative test sets by mutating positive examples. Random strings of terminals are drawn
 * near the length of a randomly chosen positive example. A string is kept only if its
 * Damerau-Levenshtein distance from that example equals the requested distance exactly and the GCS
 * parser built from the same grammar rejects it. generateNegativeTestSet drives the loop,
 * generateExample draws candidates, isLanguageExample asks the parser, and
 * DamerauLevenshteinDistance measures the edit distance with an early cutoff.
 */
using GCS.GCSBase;
using GCS.GCSBase.Helpers;
using GCS.InputData;
using GeneratorCFG = GCS.Generator.RedevLanguageGrammarGenerator.GeneratorCFG;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GCS.Generator
{
    public class NegativeLevensteinTestSetGenerator
    {
        /**
         * Main CFG
         */
        private GeneratorCFG mCFG;

        private GCS.GCS myGCS;

        public NegativeLevensteinTestSetGenerator(GeneratorCFG cfg)
        {
            this.mCFG = cfg;

            this.myGCS = new GCS.GCS(new Settings(), mCFG);//default parameter setting are loaded
        }

        public GeneratorTestData generateNegativeTestSet(int no, int distance, List<GeneratorTestData> testSets)
        {
            // A set, so a candidate equal to one already accepted does not count toward no; the
            // loop ends only once no distinct negatives are held.
            HashSet<TestExample> testExamples = new HashSet<TestExample>();
            HashSet<TestExample> positiveExamples = new HashSet<TestExample>();
            List<List<TestExample>> positiveTestSets = testSets.Where(ts => ts.isPositive()).Select(ts => ts.getTestData()).ToList();
            foreach (var positiveSet in positiveTestSets)
            {
                foreach (var positiveExample in positiveSet)
                {
                    positiveExamples.Add(positiveExample);
                }
            }
            List<TestExample> positiveExampleList = positiveExamples.ToList();
            // When no set is positive the loop is skipped and an empty NEGATIVE_LEVENSTEIN set is
            // returned.
            if (positiveExampleList.Count > 0)
            {
                while (testExamples.Count < no)
                {
                    TestExample original = positiveExampleList[Utils.randomInteger(positiveExampleList.Count)];
                    // Candidate length spans distance on either side of the original, clamped at
                    // zero: an original of length 5 with distance 2 gives lengths 3 to 7.
                    TestExample testExample = generateExample((original.Sequence.Length - distance)>=0? original.Sequence.Length - distance:0, original.Sequence.Length + distance);
                    // The threshold only enables the early exit; the candidate survives only at
                    // exactly the requested distance, so shorter edits and the int.MaxValue cutoff
                    // result are both rejected.
                    if (DamerauLevenshteinDistance(testExample.Sequence, original.Sequence, original.Sequence.Length+distance) != distance)
                    {
                        continue;
                    }
                    if (!isLanguageExample(testExample))
                    {
                        testExamples.Add(testExample);
                    }
                }
            }
            GeneratorTestData result = new GeneratorTestData();
            result.getTestData().AddRange(testExamples);
            result.MSetType = GeneratorTestData.SetType.NEGATIVE_LEVENSTEIN;
            return result;
        }

        private TestExample generateExample(int minLength, int maxLength)
        {
            // randomInteger(n) also serves as a list index, so adding minLength spans
            // minLength..maxLength; for 3..7 this is randomInteger(5)+3.
            int length = Utils.randomInteger(maxLength - minLength + 1) + minLength;
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < length; i++)
            {
                result.Append(mCFG.terminalSymbols[Utils.randomInteger(mCFG.terminalSymbols.Count)]);
            }
            return new TestExample(result.ToString(), false);
        }

        private bool isLanguageExample(TestExample te)
        {
            return myGCS.parseSingleExample(te);
        }

        /// <summary>
        /// Computes the optimal-string-alignment form of Damerau-Levenshtein distance: insertions,
        /// deletions, substitutions and swaps of adjacent characters. Only three rows of the table
        /// are kept. The result is int.MaxValue whenever it would exceed threshold. For example
        /// "ab" against "ba" gives 1, for one transposition.
        /// </summary>
        public static int DamerauLevenshteinDistance(string source, string target, int threshold)
        {
            int length1 = source.Length;
            int length2 = target.Length;

            // Return trivial case - difference in string lengths exceeds threshhold
            if (Math.Abs(length1 - length2) > threshold) { return int.MaxValue; }

            // Ensure arrays [i] are longer than [j]
            if (length1 > length2)
            {
                // Swap the two strings to consume less memory
                Swap(ref target, ref source);
                Swap(ref length1, ref length2);
            }

            // After the swap source is the shorter string, so each row holds one cell per source
            // character plus one.
            int maxi = length1;
            int maxj = length2;

            int[] dCurrent = new int[maxi + 1];
            int[] dMinus1 = new int[maxi + 1];
            int[] dMinus2 = new int[maxi + 1];
            int[] dSwap;

            for (int i = 0; i <= maxi; i++) { dCurrent[i] = i; }

            // jm1 stands for j-1, im1 for i-1 and im2 for i-2; they are kept as running indexes
            // instead of being recomputed.
            int jm1 = 0, im1 = 0, im2 = -1;

            for (int j = 1; j <= maxj; j++)
            {

                // Rotate
                dSwap = dMinus2;
                dMinus2 = dMinus1;
                dMinus1 = dCurrent;
                dCurrent = dSwap;

                // Initialize
                int minDistance = int.MaxValue;
                dCurrent[0] = j;
                im1 = 0;
                im2 = -1;

                for (int i = 1; i <= maxi; i++)
                {

                    int cost = (source[im1] == target[jm1]) ? 0 : 1;

                    int del = dCurrent[im1] + 1;
                    int ins = dMinus1[i] + 1;
                    int sub = dMinus1[im1] + cost;

                    //Fastest execution for min value of 3 integers
                    int min = (del > ins) ? (ins > sub ? sub : ins) : (del > sub ? sub : del);

                    // Transposition case: when the last two characters appear swapped in the other
                    // string, the cell two rows and two columns back plus cost is a further
                    // candidate.
                    if (i > 1 && j > 1 && source[im2] == target[jm1] && source[im1] == target[j - 2])
                        min = Math.Min(min, dMinus2[im2] + cost);

                    dCurrent[i] = min;
                    if (min < minDistance) { minDistance = min; }
                    im1++;
                    im2++;
                }
                jm1++;
                if (minDistance > threshold) { return int.MaxValue; }
            }

            int result = dCurrent[maxi];
            return (result > threshold) ? int.MaxValue : result;
        }

        private static void Swap<T>(ref T arg1, ref T arg2)
        {
            T temp = arg1;
            arg1 = arg2;
            arg2 = temp;
        }
    }
}
