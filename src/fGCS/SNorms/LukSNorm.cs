/*
 * Bounded sum a + b capped at 1, so 0.7 and 0.5 give 1.
 */
using System;

namespace GCS.fGCS.SNorms
{
    [Serializable]
    public class LukSNorm : SNorm
    {
        public override double getSNormValue(double a, double b)
        {
            double val =a+b;
            return (val < 1)? val : 1;
        }
    }
}
