/*
 * Builds an ROC curve for the stochastic learner by rerunning learning and benchmarking at parsing
 * thresholds from 0 upward in steps of 0.01 while below 1. Each run adds one point and one text
 * line. getProbability, getROCImage and saveROCFile read those results, so a test run must come
 * first.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using GCS.GCSBase;
using GCS.Visualisation;
using GCS.ROC;

using GCS.UI.Controllers;
using GCS.GCSBase.GeneticAlgorithm;


namespace GCS.sGCS.test
{
    class sGCSROCTest
    {
        private ROCCurve rc = null;
        private Results res = null;
        List<String> lines = null;
        private GCSController gcsc = null;

        public sGCSROCTest(GCSController gcsc)
        {
            rc = new ROCCurve();
            lines = new List<string>();
            this.gcsc = gcsc;

            
        }

        public void TestGrammar(double P)
        {
            // Resets the grammar and runs learning before the stop condition, step limit and
            // threshold are changed; the new settings are applied through updateWorkingSettings
            // before benchmarkRun.
            gcsc.getGCS().resetGrammar();

            gcsc.getGCS().process(false);
            gcsc.getSettings().isPerfectlyFitStopConditionAllowed = true;

            gcsc.getSettings().maxEvolutionarySteps = 100; 
            gcsc.getSettings().parsingThreshold = P;

            


            gcsc.getGCS().updateWorkingSettings();

            res = gcsc.getGCS().benchmarkRun();
            // X is the false-positive rate and Y the sensitivity, both in percent: specificity 0.9
            // and sensitivity 0.8 give (10, 80).
            rc.AddPoint(new ROCPoint(100-res.specificity*100, res.sensitivity*100, P, 0, 0 ,null));

            lines.Add("P=" + rc.Points[rc.Points.Count - 1].Param + " X=" + rc.Points[rc.Points.Count - 1].X + " Y=" + rc.Points[rc.Points.Count - 1].Y + " Ft=" + res.fitness + " TP=" + res.truePositive + " TN=" + res.trueNegative + " FP=" + res.falsePositive + " FN=" + res.falseNegative);

        }

        public void TestAll()
        {
            for (double P = 0; P< 1; P+=0.01){
                    TestGrammar(P);
                }

            
        }

        public double getProbability()
        {
            // Returns the threshold of the point nearest (0, 100); with no points GetNearestPoint
            // returns null and this throws.
            return rc.GetNearestPoint().Param;
            
        }

        public Bitmap getROCImage(){
            return rc.DrawGraph();
        }

        public void saveROCFile()
        {
            // Both files go beside the executing assembly and are overwritten on each save.
            String curPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            String filePath = curPath + "/ROCPoints.txt";
            String bitmapPath = curPath + "/ROCCurve.bmp";
            using (StreamWriter writer = File.CreateText(filePath))
            {
                for (int i = 0; i < lines.Count; i++)
                {
                    writer.WriteLine(lines[i]);
                }
            }

            using (Bitmap bitmap = this.getROCImage())
                bitmap.Save(bitmapPath);
        }
    }



    
}
