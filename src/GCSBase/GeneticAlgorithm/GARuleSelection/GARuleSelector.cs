/*
 * Abstract base for strategies that pick one rule out of a set for the genetic algorithm. The
 * static factory maps a GASelectionType to a concrete selector built with the given Settings, and
 * any unmapped value throws NotSupportedException.
 */
using System.Collections.Generic;
using System;

namespace GCS.GCSBase.GeneticAlgorithm.GARuleSelection
{
    public abstract class GARuleSelector
    {
        protected Settings settings;

        public GARuleSelector(Settings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Generic over Rule subtypes, so one selector can draw from sets of derived rule classes.
        /// </summary>
        public abstract T select<T>(HashSet<T> rules) where T : Rule;

        public static GARuleSelector getGARuleSelector(GASelectionType selectionType, Settings settings)
        {
            switch (selectionType)
            {
                case GASelectionType.RANDOM:
                    return new RandomGARuleSelector(settings);
                case GASelectionType.ROULETTE:
                    return new RouletteGARuleSelector(settings);
                case GASelectionType.TOURNAMENT:
                    return new TournamentGARuleSelector(settings);
                default: throw new NotSupportedException("SelectionType not supported!");
            }
        }
    }
}
