/*
 * Serializable enumeration naming two crowding variants: Standard and Simplified.
 */
using System;

namespace GCS.GCSBase
{
    [Serializable]
    public enum CrowdingType
    {
        Standard,
        Simplified,
    };
}
