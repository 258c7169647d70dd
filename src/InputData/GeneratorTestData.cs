/*
 * Marks a merged example set with the kind of set it holds; POSITIVE_GENRGENS and
 * NEGATIVE_LEVENSTEIN take the implicit values 4 and 5.
 */
namespace GCS.InputData
{
    public class GeneratorTestData : LocalMergedTestData
    {
        public enum SetType
        {
            UNKNOWN = 0, POSITIVE = 1, NEGATIVE = 2, POSITIVE_MINIMAL = 3, POSITIVE_GENRGENS, NEGATIVE_LEVENSTEIN
        }

        private SetType mSetType;
        public SetType MSetType
        {
            get { return mSetType; }
            set { mSetType = value; }
        }

        /// <summary>
        /// True for the three positive kinds; UNKNOWN and both negative kinds give false.
        /// </summary>
        public bool isPositive()
        {
            return mSetType == SetType.POSITIVE || mSetType == SetType.POSITIVE_MINIMAL || mSetType == SetType.POSITIVE_GENRGENS;
        }
    }
}
