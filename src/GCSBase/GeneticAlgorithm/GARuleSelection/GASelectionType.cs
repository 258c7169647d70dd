/*
 * Serializable enumeration of three selection kinds: roulette, tournament and random.
 */
using System;
using GCS.GCSBase.GeneticAlgorithm.GARuleSelection;

namespace GCS.GCSBase.GeneticAlgorithm.GARuleSelection
{
    [Serializable]
    public enum GASelectionType
    {
        ROULETTE,
        TOURNAMENT,
        RANDOM
    }
}
