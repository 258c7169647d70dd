/*
 * Base for the fuzzy AND that combines a rule's membership with its child cells.
 */
using System;

namespace GCS.fGCS.TNorms
{
    [Serializable]

    public abstract class TNorm
    {
        public abstract double getTNormValue(double a, double b);
    }
}
