/*
 * Serializable enumeration choosing between two FCYK variants, SIMPLE and IO.
 */
using GCS.fGCS;
using System;

namespace GCS.fGCS
{
    [Serializable]
    public enum FCYKType
    {
        SIMPLE,
        IO
    }
}
