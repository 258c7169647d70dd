using System.Collections.Generic;
using System.Linq;
using GCS.GCSBase.Helpers;

namespace GCS.GCSBase.GeneticAlgorithm.GARuleSelection
{
    /// <summary>
    /// A rule's chance is its share of the summed fitness; with no fitness at all every rule has
    /// the same chance.
    /// </summary>
    public class RouletteGARuleSelector : GARuleSelector
    {
        public RouletteGARuleSelector(Settings settings) : base(settings)
        {
        }

        public override T select<T>(HashSet<T> rules)
        {
            List<T> list = rules.ToList();
            double sum = list.Sum(rule => rule.Fitness);
            if (!(sum > 0))
                return Utils.getRandomListElement(list);

            double drawn = Utils.randomDouble(sum);
            foreach (T rule in list)
            {
                drawn -= rule.Fitness;
                if (drawn < 0)
                    return rule;
            }
            return list[list.Count - 1];
        }
    }
}
