/*
 * T-norm that multiplies its arguments, so 0.5 and 0.4 give 0.2.
 */
using System;

namespace GCS.fGCS.TNorms
{
    [Serializable]
    public class ProdTNorm : TNorm
    {
        public override double getTNormValue(double a, double b)
        {
            return a*b;
        }
    }
}
