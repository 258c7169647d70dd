/*
 * Records one learning iteration for the report. Rules lists the grammar's rules, Added those
 * created by covering or the genetic step, and Removed those dropped, each wrapped in a ReportRule
 * whose flags say how. Removal methods find the wrapper with getRule, set a reason flag and move
 * it from Added and Rules into Removed. fillReportRules copies fitness, age and description into
 * every wrapper, so the report shows values as of that call.
 */
using System;
using System.Collections.Generic;
using GCS.InputData;
using GCS.GCSBase;

namespace GCS.Visualisation
{
    public class Iteration
    {
        private List<ReportRule> rules;
        private List<ReportRule> added;
        private List<ReportRule> removed;

        private Results results;
        /// <summary>
        /// Not created by the constructor; null until assigned.
        /// </summary>
        private Dictionary<TestExample, SingleExampleEvaluation> resultsMap;
        
        public Iteration()
        {
            rules = new List<ReportRule>();
            added = new List<ReportRule>();
            removed = new List<ReportRule>();
        }

        #region getters and setters
        public Results Results
        {
            get { return results; }
            set { results = value; }
        }

        public List<ReportRule> Rules
        {
            get { return rules; }
            set { rules = value; }
        }

        public Dictionary<TestExample, SingleExampleEvaluation> ResultsMap
        {
            get { return resultsMap; }
            set { resultsMap = value; }
        }

        public List<ReportRule> Removed
        {
            get { return removed; }
            set { removed = value; }
        }

        public List<ReportRule> Added
        {
            get { return added; }
            set { added = value; }
        }
        #endregion

        /// <summary>
        /// Wraps each rule without checking for wrappers already present.
        /// </summary>
        public void addRules(List<Rule> stdRules)
        {
            foreach (Rule rule in stdRules) {
                rules.Add(new ReportRule(rule));
            }            
        }

        public void fillReportRules()
        {
            foreach (ReportRule rule in added)
                                rule.fillRule();
                
             foreach (ReportRule rule in removed)
                                rule.fillRule();
            
            foreach (ReportRule rule in rules)
                                rule.fillRule();
            
        }

        /// <summary>
        /// Covered rules go to Added, not Rules.
        /// </summary>
        public void addCoveringRule(Rule rule)
        {
            ReportRule newRule = new ReportRule(rule);
            newRule.Covered = true;
            Added.Add(newRule);
        }

        /// <summary>
        /// Returns a wrapper that is not recorded anywhere; pass it to addGAFirstRule or
        /// addGASecondRule to log it.
        /// </summary>
        public ReportRule getGARule(Rule rule)
        {
            return new ReportRule(rule);
        }

        /// <summary>
        /// List.Remove compares with ReportRule.Equals and drops only the first equal wrapper,
        /// doing nothing where none is found; the wrapper is then always appended to Removed.
        /// </summary>
        public void removeRule(ReportRule rule)
        {
            Added.Remove(rule);
            Rules.Remove(rule);
            Removed.Add(rule);
        }

        /// <summary>
        /// The rule must already be recorded, or getRule returns null and setting the flag throws
        /// NullReferenceException. The same holds for the other remove methods and both setParent
        /// methods.
        /// </summary>
        public void removeCrowdingRule(Rule rule)
        {
            ReportRule removedrule = getRule(rule);
            removedrule.Crowding = true;
            removeRule(removedrule);
        }

        public void removeSelectiveDeLockRule(Rule rule)
        {
            ReportRule removedrule = getRule(rule);
            removedrule.SelectiveDeLockRemoved = true;
            removeRule(removedrule);
        }

        public void removeBadRule(Rule rule)
        {
            ReportRule removedrule = getRule(rule);
            removedrule.BadRule = true;
            removeRule(removedrule);
        }

        public void addGAFirstRule(ReportRule rule)
        {
            Added.Add(rule);
            rule.IsChildOne = true;
        }
        public void addGASecondRule(ReportRule rule)
        {
            Added.Add(rule);
            rule.IsChildTwo = true;
        }

        public void setParentOne(Rule rule)
        {
            getRule(rule).IsParentOne = true;
        }


        public void setParentTwo(Rule rule)
        {
            getRule(rule).IsParentTwo = true;
        }


        /// <summary>
        /// Searches Added, then Rules, then Removed, and returns the first wrapper whose rule has
        /// the same symbol instances, so a rule listed in both Added and Rules yields its Added
        /// wrapper.
        /// </summary>
        public ReportRule getRule(Rule rule)
        {
            foreach (ReportRule reportrule in Added)
            {
                if (reportrule.Equals(rule)) return reportrule;
            }
            foreach (ReportRule reportrule in rules)
            {
                if (reportrule.Equals(rule)) return reportrule;
            }
            foreach (ReportRule reportrule in removed)
            {
                if (reportrule.Equals(rule)) return reportrule;
            }
            return null;
        }
    }
}
