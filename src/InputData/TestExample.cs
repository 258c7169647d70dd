/*
 * Pairs a symbol sequence with a positive or negative label. Equality and hashing look only at the
 * sequence, so "ab" labelled positive equals "ab" labelled negative and a hash set keeps just one
 * of them.
 */
using System;

namespace GCS.InputData
{
    [Serializable]
    public class TestExample
    {
        private string sequence;
        private bool positive;

        public bool Positive
        {
            get { return positive; }
            set { positive = value; }
        }

        public string Sequence
        {
            get { return sequence; }
            set { sequence = value; }
        }

        public TestExample()
        {
        }

        public TestExample(string sequence, bool positive)
        {
            // Lowercases here, while the Sequence setter stores text unchanged; a null sequence
            // throws in this constructor.
            this.sequence = sequence.ToLower();
            this.positive = positive;
        }

        public override int GetHashCode()
        {
            return (sequence != null) ? sequence.GetHashCode() : 0;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is TestExample))
                return false;
            TestExample ex = (TestExample)obj;
            // One null and one non-null sequence are unequal; two nulls count as equal.
            if ((this.sequence == null && ex.Sequence != null) || (this.sequence != null && ex.Sequence == null))
                return false;
            if (this.sequence == null && ex.Sequence == null)
                return true;
            return this.sequence.Equals(ex.Sequence);
        }

    }

}
