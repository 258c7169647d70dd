/*
 * Drastic t-norm: when one argument is exactly 1 it returns the other; otherwise it returns 0.
 */
using System;

namespace GCS.fGCS.TNorms
{
    [Serializable]
    public class DrasticTNorm : TNorm
    {
        public override double getTNormValue(double a, double b)
        {
            if (a == 1)
                return b;
            else if (b == 1)
                return a;
            else return 0;
        }
    }

}
