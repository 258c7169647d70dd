using GCS.GCSBase.GeneticAlgorithm.GARuleSelection;
using GCS.GCSBase;
using GCS.InputData;
using GCS.GCS;

namespace GCS.GCS
{
    /// <summary>
    /// triggered when an example ends its evaluation
    /// </summary>
    /// <param name="te">the currently evaluated example</param>
    /// <param name="result">the result of the evaluation</param>
    /// <param name="exampleNo">the number of the currently evaluated example</param>
    /// <param name="examplesNumber">the total number of examples</param>
    public delegate void onExampleProcessingEndedEvent(TestExample te, bool result, int exampleNo, int examplesNumber);
    /// <summary>
    /// triggered when a generation of the population is completed
    /// </summary>
    /// <param name="result">the results of the generation</param>
    /// <param name="iterationNo">the number of the current iteration</param>
    /// <param name="iterationsNumber">the total number of iterations</param>
    public delegate void onIterationEndedEvent(global::GCS.GCSBase.Results result, int iterationNo, int iterationsNumber);
    /// <summary>
    /// triggered when the learning is completed
    /// </summary>
    /// <param name="result">the final ruleset </param>
    public delegate void onLearningEndedEvent(global::GCS.GCSBase.Results result);
    /// <summary>
    /// triggered at the end of evaluating all examples for each step
    /// </summary>
    /// <param name="step">the index of the currently completed step</param>
    /// <param name="stepNumber">the total number of steps</param>
    public delegate void onStepEndedEvent(int step, int stepNumber);
}
