/*
 * Stores the grammar's rules in one full set and two sets split by isTerminal, kept in step by
 * addRule and removeRule. New nonterminal rules enter through addWithCrowding. Once the population
 * limit is reached, it first evicts a weak rule chosen by standard crowding or by a reversed
 * roulette. CountFitess and makeRulesOlder update every rule, and removals during crowding are
 * reported to the Iteration when one is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GCS.GCSBase.Helpers;
using GCS.Visualisation;

namespace GCS.GCSBase
{
    [Serializable]
    public class RulesContainer
    {
        private HashSet<Rule> rules;
        private HashSet<Rule> nonTerminalRules;
        private HashSet<Rule> terminalRules;
        private Settings settings;
        private Iteration iteration;

        public HashSet<Rule> Rules
        {
            get
            {
                return rules;
            }

            // Replaces only the full set; the terminal and nonterminal sets stay as they were.
            set
            {
                rules = value;
            }
        }

        public HashSet<Rule> NonTerminalRules
        {
            get
            {
                return nonTerminalRules;
            }

            set
            {
                nonTerminalRules = value;
            }
        }

        public HashSet<Rule> TerminalRules
        {
            get
            {
                return terminalRules;
            }

            set
            {
                terminalRules = value;
            }
        }

        public RulesContainer(Settings settings)
        {
            rules = new HashSet<Rule>();
            nonTerminalRules = new HashSet<Rule>();
            terminalRules = new HashSet<Rule>();
            setSettings(settings);
        }

        public void setSettings(Settings settings)
        {
            this.settings = settings;
        }

        public void setIteration(Iteration iter)
        {
            iteration = iter;
        }

        public void addRule(Rule rule)
        {
            rules.Add(rule);
            // The split is decided once, at insertion, by isTerminal, and removeRule uses the same
            // test, so a rule's terminal status must not change while it is stored.
            if (rule.isTerminal())
                terminalRules.Add(rule);
            else
                nonTerminalRules.Add(rule);
        }

        public void removeRule(Rule rule)
        {
            rules.Remove(rule);
            if (rule.isTerminal())
                terminalRules.Remove(rule);
            else
                nonTerminalRules.Remove(rule);
        }

        public bool doesRuleExist(Rule rule)
        {
            return rules.Contains(rule);
        }

        public void clearRules()
        {
            rules.Clear();
            nonTerminalRules.Clear();
            terminalRules.Clear();
     
        }

        public bool addWithCrowding(Rule rule)
        {
            // Works on nonterminal rules only, so terminal rules never count toward the limit and
            // are never evicted here.
            List<Rule> orderedRules = nonTerminalRules.ToList();
        
            // A duplicate, judged by Rule equality, is refused; this is the only case that returns
            // false.
            if(orderedRules.Contains(rule))
                return false;
            else
            if (orderedRules.Count < settings.nonTerminalProductionsNumber)
            {
                addRule(rule);
                return true;
            } else
            {
                // Sorted best first, so the elite can be cut off the front.
                orderedRules = orderedRules.OrderByDescending(o => o.Fitness).ToList();
                List<Rule> selected = new List<Rule>();

                if (settings.crowdingType == CrowdingType.Standard)
                {
                    
                    //Do not select the best few rules
                    for (int i = 0; i < settings.eliteRulesNumber; i++)
                        orderedRules.RemoveAt(0);

                    // Runs crowdingFactor tournaments over the non-elite rules. Each draws
                    // crowdingPopulation distinct rules at random and keeps the least fit, so the
                    // defaults give 18 candidates, each taken from a draw of 3.
                    for (int j = 0; j < settings.crowdingFactor; j++)
                    {
                        List<Rule> subOrderedRules = new List<Rule>();
                        List<Rule> subSelected = new List<Rule>();

                        foreach (Rule r in orderedRules)
                        {
                            subOrderedRules.Add(r);
                        }

                        // With fewer non-elite rules than one tournament needs, the new rule is
                        // added without eviction and the limit is exceeded.
                        if (subOrderedRules.Count < settings.crowdingPopulation)
                        {
                            //Too few rules to crowd, add without replacing any
                            addRule(rule);
                            return true;
                        }

                        for (int subPop = 0; subPop < settings.crowdingPopulation; subPop++)
                        {
                            int selectedIdx = Helpers.Utils.randomInteger(subOrderedRules.Count);
                            subSelected.Add(subOrderedRules[selectedIdx]);
                            subOrderedRules.RemoveAt(selectedIdx);
                        }

                        Rule leastFit = null;
                        //Get minimum
                        foreach (Rule r in subSelected)
                        {
                            // The strict comparison keeps the first rule when fitness is equal.
                            if (leastFit == null || leastFit.Fitness > r.Fitness)
                                leastFit = r;
                        }

                        selected.Add(leastFit);
                    }

                    Rule mostSimilar = null;
                    int maxSimilarity = -1;
                    //Get most similar
                    foreach (Rule r in selected)
                    {
                        int similarity = rule.SimilarityTo(r);
                        // The first candidate with the highest SimilarityTo score is evicted, so
                        // the new rule replaces a weak rule that resembles it.
                        if (similarity > maxSimilarity)
                        {
                            mostSimilar = r;
                            maxSimilarity = similarity;
                        }
                    }


                    if (iteration != null) iteration.removeCrowdingRule(mostSimilar);
                    removeRule(mostSimilar);
                } else
                if (settings.crowdingType == CrowdingType.Simplified)
                {
                    Rule ruleToRemove = getRuleToRemoveByReversedRoulette();
                    if (iteration != null) iteration.removeCrowdingRule(ruleToRemove);
                    removeRule(ruleToRemove);
                }

                // Also reached for a crowding type other than Standard or Simplified, in which
                // case nothing is evicted.
                addRule(rule);
                return true;
            } 
        }

        //Select from ordered
        public Rule getRuleToRemoveByReversedRoulette()
        {
            // Candidates are up to reversedRouletteRuleCount least fit rules, taken from the end
            // of the best-first order.
            List<Rule> orderedRules = nonTerminalRules.ToList().OrderByDescending(o => o.Fitness).ToList();

            List<Rule> selectionSet = new List<Rule>();
            for (int i = 0; i < settings.reversedRouletteRuleCount && orderedRules.Count()-1-i >= 0; i++)
                selectionSet.Add(orderedRules[orderedRules.Count()-1-i]);

            double sumRaw = 0;
            double[] fitnessControlRaw = new double[selectionSet.Count];

            //Build Fitness Control
            for (int i = 0; i < selectionSet.Count; i++)
            {
                sumRaw += selectionSet[i].Fitness;

                fitnessControlRaw[i] = 0;
                // fitnessControlRaw holds running totals: fitness values 0.1, 0.2 and 0.3 give
                // 0.1, 0.3 and 0.6, with a sum of 0.6.
                fitnessControlRaw[i] += selectionSet[i].Fitness;

                if (i > 0)
                    fitnessControlRaw[i] += fitnessControlRaw[i - 1];
            }


            //Select Random
            double randomRaw = Helpers.Utils.randomDouble(sumRaw);
            // The first running total above the random value wins, so a draw of 0.25 picks index
            // 1. Among these weak rules, higher fitness means a larger share, and when no total
            // exceeds the draw, index 0, the least fit, is used.
            int chosenRaw = 0;
            for (int i = 0; i < selectionSet.Count; i++)
            {
                if (fitnessControlRaw[i] > randomRaw)
                {
                    chosenRaw = i;
                    break;
                }
            }

            return (selectionSet[chosenRaw]);
        }

        public void CountFitess()
        {
            // Two passes are needed because the range of Profit minus Debt over all rules must be
            // known before any rule can scale its own value; with no rules nothing is computed.
            Double maxRaw = double.MinValue;
            Double minRaw = double.MaxValue;

            foreach (Rule r in rules)
            {
                Double rRaw = r.Profit - r.Debt;

                if (rRaw > maxRaw)
                    maxRaw = rRaw;

                if (rRaw < minRaw)
                    minRaw = rRaw;
            }

            foreach (Rule r in rules)
            {
                r.CountFitess(maxRaw, minRaw, settings);
            }
        }

        public void ResetUsagesAndPoints()
        {
            // Detaches the iteration as well, so crowding removals are not reported until
            // setIteration is called again.
            iteration = null;
            foreach (Rule r in rules)
            {
                r.ResetUsagesAndPoints();
            }
        }

        public void makeRulesOlder()
        {
            foreach (Rule r in rules)
            {
                r.Age++;
            }
        }
    }
}
