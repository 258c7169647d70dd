/*
 * Base for the fuzzy OR that merges alternative derivations of one cell.
 */
using System;

namespace GCS.fGCS.SNorms
{
    [Serializable]

    public abstract class SNorm
    {
        public abstract double getSNormValue(double a, double b);
    }
}
