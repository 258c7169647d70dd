/*
 * Maps a real value to a membership degree, used by fuzzy rule fitness.
 */
using System;

namespace GCS.fGCS.MembershipFunctions
{
    [Serializable]
    public abstract class MembershipFunction
    {
        public abstract double getMembership(double x);
    }
}
