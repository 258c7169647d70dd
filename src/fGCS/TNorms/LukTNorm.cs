/*
 * Bounded difference a + b - 1 floored at 0, so 0.7 and 0.5 give 0.2.
 */
using System;

namespace GCS.fGCS.TNorms
{
    [Serializable]
    public class LukTNorm : TNorm
    {
        public override double getTNormValue(double a, double b)
        {
            double val = (a + b - 1);
            return (0 < val) ? val : 0;
        }
    }
}
