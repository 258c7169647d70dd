/*
 * Piecewise-linear ramp membership: 0 below a, 1 above b, and linear in between, so a=0, b=4, x=1
 * gives 0.25.
 */
using System;

namespace GCS.fGCS.MembershipFunctions
{
    [Serializable]
    public class GammaFunction : MembershipFunction
    {
        public Double a;
        public Double b;

        public GammaFunction()
        {}

        public GammaFunction(Double a, Double b)
        {
            this.a = a;
            this.b = b;
        }

        public override Double getMembership(Double x)
        {
            if (x < a)
                return 0;
            else if (x > b)
                return 1;
            else return ((x - a) / (b - a));
        }
    }
}
