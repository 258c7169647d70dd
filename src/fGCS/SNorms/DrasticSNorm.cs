/*
 * Drastic s-norm: when one argument is 0 it returns the other; otherwise it returns 1, so 0.3 and
 * 0.4 give 1.
 */
using System;

namespace GCS.fGCS.SNorms
{
    [Serializable]
    public class DrasticSNorm : SNorm
    {
        public override double getSNormValue(double a, double b)
        {
            if (a == 0)
                return b;
            else if (b == 0)
                return a;
            else return 1;
        }
    }
}
