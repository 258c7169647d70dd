/*
 * Holds one ROC chart point plus the threshold parameter, F1, fitness and Result recorded for the
 * run that produced it. Only X and Y take part in Distance; the other values are carried for
 * callers.
 */
using System;
using GCS.Visualisation;

namespace GCS.ROC
{
    public class ROCPoint
    {
        private double x, y;
        private double param;
        private double f1, fitness;
        private Result result;

        public Result Result
        {
            get { return result; }
            set { result = value; }
        }

        public double X
        {
            get { return x; }
            set { x = value; }
        }
        public double Y
        {
            get { return y; }
            set { y = value; }
        }

        public double Param
        {
            get { return param; }
            set { param = value; }
        }

        public double F1
        {
            get { return f1; }
            set { f1 = value; }
        }

        public double Fitness
        {
            get { return fitness; }
            set { fitness = value; }
        }

        public ROCPoint(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public ROCPoint(double x, double y, double param, double f1, double fitness, Result result) : this(x, y)
        {
            this.param = param;
            this.f1 = f1;
            this.fitness = fitness;
            this.result = result;
        }

        /// <summary>
        /// Euclidean distance in the X-Y plane; from (30, 60) to (0, 100) it is sqrt(900+1600) =
        /// 50.
        /// </summary>
        public double Distance(ROCPoint p)
        {
            return Math.Sqrt(Math.Pow(x - p.x, 2) + Math.Pow(y - p.y, 2));
        }
    }
}
