/*
 * Draws one rule from the set, each with equal chance, via the shared random helper.
 */
using System.Collections.Generic;
using System.Linq;
using GCS.GCSBase.Helpers;

namespace GCS.GCSBase.GeneticAlgorithm.GARuleSelection
{
    /// <summary>
    /// Every rule has the same chance.
    /// </summary>
    public class RandomGARuleSelector : GARuleSelector
    {
        public RandomGARuleSelector(Settings settings) : base(settings)
        {
        }

        public override T select<T>(HashSet<T> rules)
        {
            // The list copy gives the helper an index to draw.
            return Utils.getRandomListElement(rules.ToList());
        }
    }
}
