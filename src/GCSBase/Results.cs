/*
 * Plain holder for one evaluation's confusion counts, derived metrics, example count and grammar
 * fitness.
 */
namespace GCS.GCSBase
{
    public class Results
    {
        public int truePositive;
        public int trueNegative;
        public int falsePositive;
        public int falseNegative;
        public double sensitivity;
        public double specificity;
        public double f1;
        public double precision;

        public int count;
        public double fitness; //Grammar fitness
    }
}
