/*
 * Runs the evolutionary learning loop shared by the grammar-induction variants, while subclasses
 * supply the grammar, parser and GA through three abstract getters. In each step, process parses
 * every test example with covering enabled, ages the rules, and can then run the GA, grammar
 * correction and bad-rule removal. It ends the step by re-parsing all examples with learning
 * switched off to score the grammar. Settings exist in two copies: mySettings as given, and
 * workingCopySettings, which learningModeOff and learningModeOn edit around every scoring pass.
 * resultsMap holds the per-example parses of the most recent pass and is read by evaluation, lock
 * handling and saveTrees. Events report each parsed example, each step and the end of learning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using GCS.InputData;
using GCS.GCSBase;
using GCS.GCSBase.CYK;
using GCS.GCSBase.GeneticAlgorithm;
using GCS.Visualisation;
using GCS.GCSBase.Helpers;

namespace GCS.GCS
{
    public abstract class GCSBase
	{
        public delegate void onStepEndedEvent(int index, int maxIndex);
        public delegate void onExampleProcessingEndedEvent(TestExample example, bool isGrammarParsed, int index, int max);
        public delegate void onIterationEndedEvent(Results results, int index, int max);
        public delegate void onLearningEndedEvent(Results results);

        /// <summary>
        /// onStepEnded receives the step number counted from 1 and the configured maximum step
        /// count.
        /// </summary>
        public event onStepEndedEvent onStepEnded;
        /// <summary>
        /// Fires after each example is parsed, including during scoring passes, so one step raises
        /// it more than once per example.
        /// </summary>
        public event onExampleProcessingEndedEvent onExampleProcessingEnded;
        public event onIterationEndedEvent onIterationEnded;
        public event onLearningEndedEvent onLearningEnded;

		/// <summary>
		/// The learningModeOn method and updateWorkingSettings read this copy to restore the
		/// working copy.
		/// </summary>
		protected Settings mySettings; //read only!
		/// <summary>
		/// Created in setSettings and handed to the grammar, parser and GA; learningModeOff and
		/// learningModeOn change it in place.
		/// </summary>
		protected Settings workingCopySettings;
		protected TestData testData;
		protected Results lastResults;
		/// <summary>
		/// Replaced with a new dictionary by every GrammarInduction pass, so it always holds the
		/// parses of the latest pass only.
		/// </summary>
		private Dictionary<TestExample, SingleExampleEvaluation> resultsMap;

        public virtual void setSettings(Settings settingsToSet)
        {
            mySettings = settingsToSet;
            workingCopySettings = mySettings.getCopy();
        }

        public Settings getMySettings()
        {
            return mySettings;
        }

        /// <summary>
        /// Pushes a fresh copy of mySettings to all three components, so changes made to mySettings
        /// take effect and earlier edits to the working copy are discarded.
        /// </summary>
        public void updateWorkingSettings()
        {
            workingCopySettings = mySettings.getCopy();

            getGrammar().setSettings(workingCopySettings);
            getCYK().setSettings(workingCopySettings);
            getGA().setSettings(workingCopySettings);
        }

        public Settings getWorkingCopySettings()
        {
            return workingCopySettings;
        }

        public void setTestData(TestData newTestData)
        {
            testData = newTestData;
        }

        public TestData getTestData()
        {
            return testData;
        }

        public Results getLastResults()
        {
            return lastResults;
        }

        public void resetGrammar()
        {
            getGrammar().InitGrammar(testData);
        }

        /// <summary>
        /// process learning
        /// </summary>
        public Result process(bool collectData)
        {
            int index = 0;
            bool finishProcessing = false; // finish processing?
            // Started just before GrammarInduction and stopped right after it, so the printed time
            // covers only the parsing phase of each step.
            Stopwatch watch = new Stopwatch(); //procesor watch
            Result resultAccumulator = new Result();

            // The loop ends when the step count equals maxEvolutionarySteps or, if enabled, when
            // the grammar is perfectly fit for the number of test examples.
            while (!finishProcessing)
            {

                watch.Reset();

                Iteration iteration = new Iteration();
                watch.Start();

                //
                //PHASE 1 - GRAMMAR INDUCTION (CYK)
                //
                Console.WriteLine("[process] start " + (index + 1));
                GrammarInduction(iteration);
                Console.WriteLine("[process] induction ended " + (index + 1));
                watch.Stop();

                // Called once per step, after the parsing pass and before any rule changes.
                getGrammar().RulesContainer.makeRulesOlder();

                //
                //PHARSE II - RULES INDUCTION AND DROPPING
                //
                if (workingCopySettings.isGAAllowed)
                {
                    // Each rule-changing stage is followed by refreshRulesParams, so the next
                    // stage sees fitness values for the changed rule set.
                    getGA().processGeneticAlgorithm();
                    refreshRulesParams();
                }
                if (workingCopySettings.isGrammarCorrectionAllowed)
                {
                    getGrammar().correctGrammar();
                    refreshRulesParams();
                }

                if (workingCopySettings.removeParsingOnlyNegativeRulesAtEndOfIteration)
                {
                    getGrammar().removeBadRules();
                    refreshRulesParams();
                }

                //
                //PHASE III - EVAULATION
                //
                evaluateGrammarAndSaveResultsToIteration(iteration);
                // if last step and the new one has the same result and there is no false negative
                if (mySettings.allowLockRemovalAlgorithm && handleLockIfOccured(resultAccumulator.getLastIteration(), iteration))
                    evaluateGrammarAndSaveResultsToIteration(iteration);

                index++;

                if (onStepEnded != null)
                    onStepEnded(index, workingCopySettings.maxEvolutionarySteps);

                // Iterations are kept only when collectData is true; otherwise getLastIteration
                // has no added iterations to compare against.
                if (collectData)
                    resultAccumulator.addIteration(iteration);

                finishProcessing = index == workingCopySettings.maxEvolutionarySteps ||
                    (workingCopySettings.isPerfectlyFitStopConditionAllowed && getGrammar().isGrammarPerfectlyFit(testData.getTestData().Count));

                Console.WriteLine("[process] process ended! time:" + watch.ElapsedMilliseconds + " step:" + index);
            }

            // Runs once after the loop ends, before the final correction and scoring.
            if (workingCopySettings.removeGammarUnusedRulesAfterLearning)
            {
                getGrammar().removeUnusedRulesAndSymbols();
            }

            // Runs once at the end even when isGrammarCorrectionAllowed is false.
            getGrammar().correctGrammar();

            // Final grammar evaluation
            Console.WriteLine("[process] benchmark run ");
            // This final scoring pass sets lastResults, which both events below receive.
            benchmarkRun();

            resultAccumulator.FinalGrammar = getGrammar();
          	// A copy is stored so that later edits to the working settings do not change the
          	// recorded ones.
          	resultAccumulator.Settings = workingCopySettings.getCopy();

            // Raised once, after learning, with index 1 of 1, and not once per step.
            if (onIterationEnded != null)
                onIterationEnded(getLastResults(), 1, 1);

            if (onLearningEnded != null)
                onLearningEnded(getLastResults());

            return resultAccumulator;
        }

        /// <summary>
        /// Used by benchmarkRun, which needs the parse results but not a recorded iteration.
        /// </summary>
        private void GrammarInduction()
        {
            GrammarInduction(new Iteration());
        }

        /// <summary>
        /// Clears rule usage counts and grammar state, records the rules present before parsing,
        /// and lets the parser, GA and grammar record into the given iteration. It then parses
        /// every example in test-data order, passing each example's Positive flag so that the
        /// parser can cover only positive examples. Fitness is refreshed once after all examples,
        /// from this pass's usage counts.
        /// </summary>
        private void GrammarInduction(Iteration iterationToFill)
        {
            getGrammar().RulesContainer.ResetUsagesAndPoints();

            getGrammar().ResetGrammar();
            iterationToFill.addRules(getGrammar().RulesContainer.Rules.ToList<Rule>());

            resultsMap = new Dictionary<TestExample, SingleExampleEvaluation>();

            getCYK().setIteration(iterationToFill);
            getGA().setIteration(iterationToFill);
            getGrammar().setIteration(iterationToFill);

            List<TestExample> examples = testData.getTestData();
            Stopwatch watch = new Stopwatch();

            for (int i = 0; i < examples.Count; i++)
            {
                watch.Reset();
                watch.Start();
                TestExample example = examples[i];

                // The parser also counts the outcome into the grammar's true/false
                // positive/negative totals, which fillResults reads later.
                SingleExampleEvaluation result = getCYK().CYKResult(
                    example.Sequence, getGrammar(), example.Positive);

                if (onExampleProcessingEnded != null)
                    onExampleProcessingEnded(example, result.MParsed, i, examples.Count);

                watch.Stop();

                // Totals the CellRule entries over the whole table for the log line below, so
                // every cell must hold a list.
                int rulesInCells = 0;
                // count rules in all cells
                List<CellRule>[,] table = result.RulesTable;
                int lastRow = table.GetUpperBound(0);
                int lastColumn = table.GetUpperBound(1);
                for (int j = table.GetLowerBound(0); j <= lastRow; j++)
                    for (int k = table.GetLowerBound(1); k <= lastColumn; k++)
                    {
                        rulesInCells += table[j, k].Count;
                    }
                Console.WriteLine("[Example] t: " + watch.ElapsedMilliseconds + " l: " + example.Sequence.Length + "crs: " + rulesInCells + " e: " + example.Sequence);

                // Dictionary.Add throws ArgumentException if the same TestExample instance occurs
                // twice in the test data.
                resultsMap.Add(example, result);
            }

            refreshRulesParams();
        }

        public void evaluateGrammarAndSaveResultsToIteration(Iteration iteration)
        {
            // The benchmarkRun call replaces resultsMap, so the map stored here holds the
            // learning-off parses of this scoring pass.
            iteration.Results = benchmarkRun();
            iteration.ResultsMap = resultsMap;
            iteration.fillReportRules();
        }

        /// <summary>
        /// Fitness is counted before adjustParameters runs, so the adjustment can use the new
        /// values.
        /// </summary>
        public void refreshRulesParams()
        {
            getGrammar().RulesContainer.CountFitess();
            getGrammar().adjustParameters();
        }

        public bool parseSingleExample(TestExample example)
        {
            return parseSingleExampleDetailed(example).MParsed;
        }

        /// <summary>
        /// Learning is switched off for this parse so that it adds no covering rules, and the
        /// example is passed as negative. Afterwards the six learning fields are restored from
        /// mySettings.
        /// </summary>
        public SingleExampleEvaluation parseSingleExampleDetailed(TestExample example)
        {
            learningModeOff();
            SingleExampleEvaluation result = getCYK().CYKResult(example.Sequence, getGrammar(), false);
            learningModeOn();

            return result;
        }

        /// <summary>
        /// Erases some bad rules when grammar can't get it through learing
        /// </summary>
        public bool handleLockIfOccured(Iteration lastIteration, Iteration currentIteration)
        {
            if (lastIteration == null ||
                  lastIteration.Results.falseNegative != 0 ||
                  currentIteration.Results.falseNegative != 0)
            {
                return false;
            }

            foreach (TestExample example in lastIteration.ResultsMap.Keys)
            {
                if (lastIteration.ResultsMap[example].MParsed !=
                    currentIteration.ResultsMap[example].MParsed)
                {
                    return false;
                }
            }

            var nonTerminals = getGrammar().RulesContainer.NonTerminalRules.Where(rule => rule.UsagesInInvalidParsing > 0);
            List<Rule> sortedNonTerminals = nonTerminals.OrderBy(o => o.Fitness).ToList();
            Rule worstRule = getGrammar().RulesContainer.getRuleToRemoveByReversedRoulette();
            currentIteration.removeSelectiveDeLockRule(worstRule);
            getGrammar().RulesContainer.removeRule(worstRule);
            return true;
        }

        /// <summary>
        /// Edits the working copy in place, the same object the grammar, parser and GA were
        /// constructed with, so that a parse neither covers nor evolves rules.
        /// </summary>
        private void learningModeOff()
        {
            workingCopySettings.agressiveCoveringProbability = 0;
            workingCopySettings.isFullCoveringAllowed = false;
            workingCopySettings.isUniversalCoveringAllowed = false;
            workingCopySettings.isStartCoveringAllowed = false;
            workingCopySettings.isTerminalCoveringAllowed = false;
            workingCopySettings.isGAAllowed = false;
        }

        /// <summary>
        /// Values come from mySettings, so any value set directly on the working copy for these six
        /// fields is overwritten.
        /// </summary>
        private void learningModeOn()
        {
            workingCopySettings.agressiveCoveringProbability = mySettings.agressiveCoveringProbability;
            workingCopySettings.isFullCoveringAllowed = mySettings.isFullCoveringAllowed;
            workingCopySettings.isUniversalCoveringAllowed = mySettings.isUniversalCoveringAllowed;
            workingCopySettings.isStartCoveringAllowed = mySettings.isStartCoveringAllowed;
            workingCopySettings.isTerminalCoveringAllowed = mySettings.isTerminalCoveringAllowed;
            workingCopySettings.isGAAllowed = mySettings.isGAAllowed;
        }

        /// <summary>
        /// Scores the current grammar through a full parsing pass without learning, then turns
        /// learning back on and returns the new lastResults.
        /// </summary>
        public Results benchmarkRun()
        {
            learningModeOff();

            GrammarInduction();
            fillResults();

            learningModeOn();
            return getLastResults();
        }

        /// <summary>
        /// Copies the grammar's outcome counters and derived measures from the latest pass into a
        /// new Results object. The count field is the number of test examples.
        /// </summary>
        private void fillResults()
        {
            lastResults = new Results();
            lastResults.truePositive = getGrammar().TruePositive;
            lastResults.trueNegative = getGrammar().TrueNegative;
            lastResults.falsePositive = getGrammar().FalsePositive;
            lastResults.falseNegative = getGrammar().FalseNegative;
            lastResults.sensitivity = getGrammar().getSensitivity();
            lastResults.specificity = getGrammar().getSpecificity();
            lastResults.f1 = getGrammar().getF1();
            lastResults.precision = getGrammar().getPrecision();
            lastResults.count = testData.getTestData().Count;
            lastResults.fitness = getGrammar().getGrammarFitness(testData.getTestData().Count);
        }

        public void saveTrees()
        {
            // The file name comes from the current time with a 12-hour clock, relative to the
            // working directory. Two calls in the same second write to the same file.
            using (StreamWriter outfile = new StreamWriter("../../trees/tree" + DateTime.Now.ToString("hhmmss") + ".txt"))
            {
                foreach (TestExample ex in resultsMap.Keys)
                {
                    // Only positive examples that the latest pass parsed are written, one line
                    // each.
                    if (ex.Positive && resultsMap[ex].MParsed)
                    {
                        // Cell [length - 1, 0] spans the whole sequence, so the tree is built from
                        // its entries.
                        String str = ex.Sequence + " " + getTree(resultsMap[ex].RulesTable, resultsMap[ex].RulesTable[ex.Sequence.Length - 1, 0]);
                        Console.WriteLine();
                        outfile.WriteLine(str);
                    }
                }
            }
        }

        /// <summary>
        /// Follows only the first CellRule of each cell. A terminal rule prints as Left(Right1),
        /// and a binary rule recurses into the two child cells it records. For "ab" with S-&gt;AB,
        /// A-&gt;a and B-&gt;b as first entries, the result is S(A(a),B(b)).
        /// </summary>
        private String getTree(List<CellRule>[,] rulesTable, List<CellRule> list)
        {
            CellRule cr = list[0];
            if (cr.Rule.isTerminal())
                return cr.Rule.Left.Value.ToString() + "(" + cr.Rule.Right1.Value.ToString() + ")";
            else
                return cr.Rule.Left + "(" + getTree(rulesTable, rulesTable[cr.Cell1Coordinates.X, cr.Cell1Coordinates.Y]) + "," + getTree(rulesTable, rulesTable[cr.Cell2Coordinates.X, cr.Cell2Coordinates.Y]) + ")";
        }

        /// <summary>
        /// Each subclass returns the components it built in setSettings. The base class uses them
        /// through these getters only.
        /// </summary>
        public abstract Grammar getGrammar();
        public abstract CYKBase getCYK();
        public abstract GA getGA();
	}
}
