/*
 * Membership function that rises from 0 below a to 1 above c, built from two quadratic pieces
 * joined at b.
 */
using System;

namespace GCS.fGCS.MembershipFunctions
{
    //Defines an S shaped membership function with points a, b and c
    [Serializable]
    public class SFunction : MembershipFunction
    {
        public double a;
        public double b;
        public double c;

        public SFunction() { }

        public SFunction(double a, double b, double c)
        {
            this.a = a;
            this.b = b;
            this.c = c;
        }

        public override double getMembership(double x)
        {
            // Below a the membership is 0 and above c it is 1; a and c themselves fall into the
            // quadratic pieces.
            if (x < a) return 0; 
            else if (x > c) return 1;
            else
            {
                if (x <= b)
                {
                    // With a=0, b=5, c=10 and x=2, p is 0.2 and the membership is 0.08.
                    double p = (x - a) / (c - a);
                    return 2 * p * p;
                }
                else
                {
                    //x > b
                    double p = (x - c) / (c - a);
                    // This piece mirrors the lower one: x=8 gives p=-0.2 and a membership of 0.92.
                    return 1 - 2 * p * p;
                }
            }
        }
    }
}
