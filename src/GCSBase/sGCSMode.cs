/*
 * Serializable enumeration offering four alternative modes for sGCS.
 */
using GCS.fGCS;
using System;

namespace GCS.GCSBase
{
    [Serializable]
    public enum sGCSMode
    {
        BaumWelch,
        Viterbi,
        MinProb,
        Dyrka,
    }
}
