/*
 * Collects the Iteration records of a run together with its settings, final grammar and
 * learning-set name. Iterations are appended in order, so the last one is the latest.
 */
using System;
using System.Collections.Generic;

namespace GCS.Visualisation
{
    public class Result
    {
        private List<Iteration> iterations;
        private GCSBase.Settings settings;
        private GCSBase.Grammar finalGrammar;
        private String learningSetName;
        public Result()
        {
            iterations = new List<Iteration>();
        }

        public void addIteration(Iteration iteration)
        {
            Iterations.Add(iteration);
        }

        #region getters and setters
        public List<Iteration> Iterations
        {
            get { return iterations; }
            set { iterations = value; }
        }

        public GCSBase.Settings Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        public GCSBase.Grammar FinalGrammar
        {
            get { return finalGrammar; }
            set { finalGrammar = value; }
        }
        #endregion

        public Iteration getLastIteration()
        {
            // An empty run yields null rather than throwing.
            if (iterations.Count == 0)
                return null;
            return iterations[iterations.Count - 1];
        }

        public string LearningSetName
        {
            get { return learningSetName; }
            set { learningSetName = value; }
        }


        /// <summary>
        /// Merges only each iteration's Rules lists, not Added or Removed. HashSet keeps the first
        /// wrapper seen for each rule, so a rule present in many iterations appears once, with its
        /// earliest snapshot.
        /// </summary>
        public HashSet<ReportRule> getRulesFromAllIterations()
        {
            HashSet<ReportRule> result = new HashSet<ReportRule>();
            for (int i = 0; i < iterations.Count; i++)
            {
                for (int j = 0; j < iterations[i].Rules.Count; j++)
                {
                    result.Add(iterations[i].Rules[j]);
                }
            }
            return result;
        }
    }
}
