/*
 * Assembles the stochastic variant from its grammar, genetic algorithm and CYK parser. setSettings
 * rebuilds all three after the base call, using workingCopySettings, and hands the new grammar to
 * the GA, so calling it again replaces any learned grammar.
 */
using GCS.GCS;
using GCS.GCSBase;
using GCS.GCSBase.CYK;
using GCS.GCSBase.GeneticAlgorithm;
using GCS.GCSBase.Helpers;
using GCS.InputData;
using GCS.sGCS.CYKPlus;

namespace GCS.sGCS
{
    public class sGCS : global::GCS.GCS.GCSBase
    {
        private sGCSCYK sgcsCYK;
        private sGCSGrammar sgcsGrammar;
        private sGCSGA sgcsGA;


        public sGCS(Settings settings)
        {
            setSettings(settings);
        }

        public override void setSettings(Settings settings)
        {
            base.setSettings(settings);

            sgcsGrammar = new sGCSGrammar(workingCopySettings);
            sgcsGA = new sGCSGA(sgcsGrammar, workingCopySettings);
            sgcsCYK = new sGCSCYK(workingCopySettings);
        }

        public override Grammar getGrammar()
        {
            return sgcsGrammar;
        }

        public override CYKBase getCYK()
        {
            return sgcsCYK;
        }

        public override GA getGA()
        {
            return sgcsGA;
        }
    }
}
