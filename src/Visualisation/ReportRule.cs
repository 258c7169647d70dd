/*
 * Wraps a Rule for the learning report with a snapshot of its fitness, age and description lines
 * taken by fillRule. It also holds boolean markers for how the rule entered or left the rule set:
 * covering, crowding, selective removal, bad rule, genetic parents and children, mutation of each
 * side, crossover and inversion. Equality and hashing follow the wrapped rule, so wrappers of one
 * rule match each other and the bare Rule.
 */
using System;
using System.Collections.Generic;

namespace GCS.Visualisation
{
    public class ReportRule
    {
        private Rule rule;
        /// <summary>
        /// Snapshot values that change only when fillRule runs again.
        /// </summary>
        private int currentAge;
        private double fitness;
        private bool covered;
        private bool crowding;
        private bool deLockRemoved;
        private bool badRule;
        private bool leftMutated;
        private bool right1Mutated;
        private bool right2Mutated;
        private bool right1crossovered;
        private bool right2crossovered;
        private bool inverted;
        private bool isParentOne;
        private bool isParentTwo;
        private bool isChildOne;
        private bool isChildTwo;
        private List<String> descriptions;

        public ReportRule(Rule baseRule)
        {
            rule = baseRule;
        }

        /// <summary>
        /// Copies the rule's current fitness, age and description list; the wrapper keeps these
        /// after the rule changes, until the next call.
        /// </summary>
        public void fillRule()
        {
             Fitness = this.Rule.Fitness;
             CurrentAge = this.Rule.Age;
             Descriptions = this.Rule.getDescriptionStrings();
        }

        /// <summary>
        /// A Rule argument is compared with the wrapped rule directly; any other non-null object is
        /// treated as a ReportRule. The comparison works one way only, since Rule.Equals given a
        /// ReportRule returns false when its cast to Rule fails. Call it on the wrapper, as
        /// Iteration.getRule does.
        /// </summary>
        public override Boolean Equals(object obj)
        {
            if (obj == null)
                return false;
            else if (obj is Rule)
                return rule.Equals(obj);
            else
            {
                ReportRule r = obj as ReportRule;
                return r.Rule.Equals(rule);
            }
        }

        /// <summary>
        /// Uses the same formula as Rule.GetHashCode, so a wrapper hashes like its rule; the
        /// HashSet in Result relies on this to merge wrappers of one rule.
        /// </summary>
        public override int GetHashCode()
        {
            if (rule.Right2 == null)
                return rule.Left.Value + 1000 * rule.Right1.Value;
            else
                return rule.Left.Value + 1000 * rule.Right1.Value + 1000000 * rule.Right2.Value;
        }


        public double Fitness
        {
            get { return fitness; }
            set { fitness = value; }
        }


        public List<String> Descriptions
        {
            get { return descriptions; }
            set { descriptions = value; }
        }

        public bool LeftMutated
        {
            get { return leftMutated; }
            set { leftMutated = value; }
        }

        public bool Right1Mutated
        {
            get { return right1Mutated; }
            set { right1Mutated = value; }
        }

        public bool Right2Mutated
        {
            get { return right2Mutated; }
            set { right2Mutated = value; }
        }

        public bool Inverted
        {
            get { return inverted; }
            set { inverted = value; }
        }

        /// <summary>
        /// Setting a different rule does not refresh the snapshot; call fillRule afterwards.
        /// </summary>
        public Rule Rule
        {
            get { return rule; }
            set { rule = value; }
        }

        public int CurrentAge
        {
            get { return currentAge; }
            set { currentAge = value; }
        }

        public bool Covered
        {
            get { return covered; }
            set { covered = value; }
        }

        public bool IsParentOne
        {
            get { return isParentOne; }
            set { isParentOne = value; }
        }

        public bool IsParentTwo
        {
            get { return isParentTwo; }
            set { isParentTwo = value; }
        }

        public bool Right1crossovered
        {
            get { return right1crossovered; }
            set { right1crossovered = value; }
        }

        public bool Right2crossovered
        {
            get { return right2crossovered; }
            set { right2crossovered = value; }
        }

        public bool IsChildOne
        {
            get { return isChildOne; }
            set { isChildOne = value; }
        }

        public bool IsChildTwo
        {
            get { return isChildTwo; }
            set { isChildTwo = value; }
        }

        public bool BadRule
        {
            get { return badRule; }
            set { badRule = value; }
        }

        public bool Crowding
        {
            get { return crowding; }
            set { crowding = value; }
        }

        public bool SelectiveDeLockRemoved
        {
            get { return deLockRemoved; }
            set { deLockRemoved = value; }
        }
    }
}
