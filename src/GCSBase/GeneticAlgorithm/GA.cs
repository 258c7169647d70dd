/*
 * Runs one step of a genetic algorithm over the grammar's nonterminal rules.
 * processGeneticAlgorithm picks two parents with the configured selectors and clones them. It then
 * applies crossover, inversion and mutation to the copies, recording each change on ReportRule
 * objects taken from the current Iteration, and the children enter the rule set through crowding.
 * The adjustRulesAfter hooks run after each operator and do nothing here, so subclasses can repair
 * children for their own grammar.
 */
using System;
using System.Collections.Generic;
using GCS.GCSBase.GeneticAlgorithm.GARuleSelection;
using GCS.Visualisation;

namespace GCS.GCSBase.GeneticAlgorithm
{
    [Serializable]
    public class GA
    {
        public Grammar grammar;

        public GARuleSelection.GASelectionType firstSelectionType;
        public GARuleSelection.GASelectionType secondSelectionType;
        public Settings settings;
        /// <summary>
        /// Starts as a fresh Iteration in the constructor and is replaced by setIteration, so
        /// reports go to the iteration set last.
        /// </summary>
        private Iteration iteration;
        public bool f_ga;
        /// <summary>
        /// Probabilities of crossover, inversion and mutation, copied from Settings by setSettings.
        /// Later changes to Settings have no effect until setSettings is called again.
        /// </summary>
        public double p_k, p_i, p_m;

        //Variables needed by GA
        protected Rule firstSelected, secondSelected;
        protected Rule firstGenerated, secondGenerated;

        protected ReportRule firstReportRule, secondReportRule;

        protected Rule FirstSelected
        {
            get { return firstSelected; }
        }

        protected Rule SecondSelected
        {
            get { return secondSelected; }
        }

        protected Rule FirstGenerated
        {
            get { return firstGenerated; }
        }

        protected Rule SecondGenerated
        {
            get { return secondGenerated; }
        }

        public void setIteration(Iteration iter)
        {
            this.iteration = iter;
        }

        public GA(Grammar grammar, Settings settings)
        {
            this.grammar = grammar;
            iteration = new Iteration();
            setSettings(settings);
        }

        public void setSettings(Settings settings)
        {
            firstSelectionType = settings.firstRuleSelectionType;
            secondSelectionType = settings.secondRuleSelectionType;
           
            p_k = settings.crossingProbability;
            p_i = settings.inverseProbability;
            p_m = settings.mutationProbability;
      
            this.settings = settings;
        }

        public void processGeneticAlgorithm()
        {
            // A new selector is built for each draw, and the two draws are independent, so the
            // same rule can be chosen as both parents.
            firstSelected = GARuleSelector.getGARuleSelector(firstSelectionType, settings).select(grammar.RulesContainer.NonTerminalRules);
            secondSelected = GARuleSelector.getGARuleSelector(secondSelectionType, settings).select(grammar.RulesContainer.NonTerminalRules);

            iteration.setParentOne(firstSelected);
            iteration.setParentTwo(secondSelected);

            //Generate
            firstGenerated = (Rule) firstSelected.Clone();
            secondGenerated = (Rule) secondSelected.Clone();

            // The report rules must exist before crossover, which marks both of them, so this step
            // cannot move below the operators.
            firstReportRule = iteration.getGARule(firstGenerated);
            secondReportRule = iteration.getGARule(secondGenerated);

            //Mutate and cross
            if (Helpers.Utils.throwADice(p_k))
            {
                crossover(firstGenerated, secondGenerated);
                adjustRulesAfterCrossover();
            }
            if (Helpers.Utils.throwADice(p_i))
            {
                invert(firstGenerated, firstReportRule);
                adjustRulesAfterInverse(firstGenerated);
            }
            if (Helpers.Utils.throwADice(p_i))
            {
                invert(secondGenerated, secondReportRule);
                adjustRulesAfterInverse(secondGenerated);
            }

            mutate(firstGenerated, firstReportRule);
            adjustRulesAfterMutation(firstGenerated);

            mutate(secondGenerated, secondReportRule);
            adjustRulesAfterMutation(secondGenerated);

            //Add
            if (grammar.RulesContainer.addWithCrowding(firstGenerated)) iteration.addGAFirstRule(firstReportRule);
            if (grammar.RulesContainer.addWithCrowding(secondGenerated)) iteration.addGASecondRule(secondReportRule);
        }

        protected void crossover(Rule ruleToCrossover1, Rule ruleToCrossover2)
        {
            // Swaps exactly one right-hand position between the two children, chosen with even
            // odds. For example, A→BC and D→EF become A→EC and D→BF when Right1 is swapped.
            if (Helpers.Utils.throwADice(0.5))
            {
                Symbol cross = ruleToCrossover1.Right1;
                ruleToCrossover1.Right1 = ruleToCrossover2.Right1;
                ruleToCrossover2.Right1 = cross;
                firstReportRule.Right1crossovered = true;
                secondReportRule.Right1crossovered = true;
            }
            else
            {
                Symbol cross = ruleToCrossover1.Right2;
                ruleToCrossover1.Right2 = ruleToCrossover2.Right2;
                ruleToCrossover2.Right2 = cross;
                firstReportRule.Right2crossovered = true;
                secondReportRule.Right2crossovered = true;
            }
        }

        protected void mutate(Rule ruleToMutate, ReportRule rrToMutate)
        {
            // Each of the three positions is replaced independently with probability p_m by a
            // symbol drawn from NonterminalSymbols. After InitGrammar that list also holds the
            // start symbol, so the left side can become the start symbol.
            List<Symbol> nonTerminalSymbols = grammar.NonterminalSymbols;
            //sreceno random broj između 0.0 i 1.0
            //Ako je manji od p_m - mutacija
            if(Helpers.Utils.throwADice(p_m))
            {
                ruleToMutate.Left = nonTerminalSymbols[Helpers.Utils.randomInteger(nonTerminalSymbols.Count)];
                rrToMutate.LeftMutated = true;
            }

            if (Helpers.Utils.throwADice(p_m))
            {       
                ruleToMutate.Right1 = nonTerminalSymbols[Helpers.Utils.randomInteger(nonTerminalSymbols.Count)];
                rrToMutate.Right1Mutated = true;
            }

            if (Helpers.Utils.throwADice(p_m))
            {
                ruleToMutate.Right2 = nonTerminalSymbols[Helpers.Utils.randomInteger(nonTerminalSymbols.Count)];
                rrToMutate.Right2Mutated = true;
            }
        }

        protected void invert(Rule ruleToInvert, ReportRule rrToInvert)
        {
            // Swaps the two right-hand symbols of one rule, so A→BC becomes A→CB; the left side is
            // untouched.
            Symbol cross = ruleToInvert.Right1;
            ruleToInvert.Right1 = ruleToInvert.Right2;
            ruleToInvert.Right2 = cross;
            rrToInvert.Inverted = true;
        }

        //Find the best option
        //Depending on the grammar being used, this can be overriden
        //By the subclasses. Either use this or override before use.
        protected virtual void adjustRulesAfterCrossover()
        {
           
        }

        protected virtual void adjustRulesAfterMutation(Rule ruleToAdjust)
        {

        }
        protected virtual void adjustRulesAfterInverse(Rule ruleToAdjust)
        {

        }
    }
}
