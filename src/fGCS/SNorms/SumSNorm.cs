/*
 * Probabilistic sum a + b - ab, so 0.5 and 0.5 give 0.75.
 */
using System;

namespace GCS.fGCS.SNorms
{
    [Serializable]
    public class SumSNorm : SNorm
    {
        public override double getSNormValue(double a, double b)
        {
            return a + b - a*b;
        }
    }
}
