/*
 * T-norm that returns the smaller argument, so 0.3 and 0.8 give 0.3.
 */
using System;

namespace GCS.fGCS.TNorms
{
    [Serializable]
    public class MinimalTNorm : TNorm
    {
        public override double getTNormValue(double a, double b)
        {
            return a < b ? a : b;
        }
    }
}
