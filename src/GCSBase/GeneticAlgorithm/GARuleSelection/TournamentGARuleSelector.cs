/*
 * Tournament selection: draws settings.ts rules at random with replacement and returns the
 * fittest.
 */
using System.Collections.Generic;
using System.Linq;
using GCS.GCSBase.Helpers;

namespace GCS.GCSBase.GeneticAlgorithm.GARuleSelection
{
    /// <summary>
    /// The fittest of settings.ts rules drawn at random.
    /// </summary>
    public class TournamentGARuleSelector : GARuleSelector
    {
        public TournamentGARuleSelector(Settings settings) : base(settings)
        {
        }

        public override T select<T>(HashSet<T> rules)
        {
            List<T> list = rules.ToList();
            T best = null;
            for (int i = 0; i < settings.ts; i++)
            {
                T drawn = Utils.getRandomListElement(list);
                // Strict comparison keeps the earlier draw on equal fitness.
                if (best == null || drawn.Fitness > best.Fitness)
                    best = drawn;
            }
            // With settings.ts zero or below no draw happens and null is returned.
            return best;
        }
    }
}
