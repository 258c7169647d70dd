/*
 * Holds every tunable parameter as a public field with a default, and moves them to and from XML
 * with XmlSerializer. The XmlInclude attributes list the concrete membership function and norm
 * classes, so fields typed by their base classes can be written and read back. getCopy runs the
 * same serializer in memory to produce an independent copy.
 */
using System;
using GCS.GCSBase.GeneticAlgorithm.GARuleSelection;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using GCS.fGCS;

namespace GCS.GCSBase
{
    [Serializable()]
    [XmlInclude(typeof(fGCS.MembershipFunctions.SFunction))]
    [XmlInclude(typeof(fGCS.MembershipFunctions.GammaFunction))]
    [XmlInclude(typeof(fGCS.SNorms.DrasticSNorm))]
    [XmlInclude(typeof(fGCS.SNorms.LukSNorm))]
    [XmlInclude(typeof(fGCS.SNorms.MaxSNorm))]
    [XmlInclude(typeof(fGCS.SNorms.SumSNorm))]
    [XmlInclude(typeof(fGCS.TNorms.DrasticTNorm))]
    [XmlInclude(typeof(fGCS.TNorms.LukTNorm))]
    [XmlInclude(typeof(fGCS.TNorms.MinimalTNorm))]
    [XmlInclude(typeof(fGCS.TNorms.ProdTNorm))]
    public class Settings
    {
        public bool isStartCoveringAllowed = true;
        public bool isFullCoveringAllowed = true;
        public bool isUniversalCoveringAllowed = false;
        public bool isTerminalCoveringAllowed = true;

        public bool isGAAllowed = true;
        public GASelectionType firstRuleSelectionType = GASelectionType.ROULETTE;
        public GASelectionType secondRuleSelectionType = GASelectionType.ROULETTE;

        public bool isPerfectlyFitStopConditionAllowed = true;

        public bool isGrammarCorrectionAllowed = false;

        public CrowdingType crowdingType = CrowdingType.Standard;

        public bool removeGammarUnusedRulesAfterLearning = true;

        public bool allowLockRemovalAlgorithm = true;

        public bool initializeWithRandomRules = true;

        public bool removeParsingOnlyNegativeRulesAtEndOfIteration = false;

        /// <summary>
        /// Per-event probabilities used by GA; inversion defaults to 0.
        /// </summary>
        public double crossingProbability = 0.5;
        public double inverseProbability = 0;
        public double mutationProbability = 0.4;
        public int ts = 4;
     
        /// <summary>
        /// Crowding parameters for RulesContainer.addWithCrowding: how many best rules are kept out
        /// of eviction, the tournament size and the number of tournaments.
        /// </summary>
        public int eliteRulesNumber = 0;
        public int crowdingPopulation = 3;
        public int crowdingFactor = 18;

        public int nCrossvalidParts = 10;

        public double agressiveCoveringProbability = 0.4;

        public double weightProperPrasedRule = 1.0;
        public double weightNonproperParsedRule = 1.0;

        public double weightClassicFitness = 1.0;
        public double weightFertilityFitness = 1.0;

        public double nonUsedRuleFitness = 0.5;

        public double baseAmount = 1.0;
        public double baseAmountReductionCoefficient = 0.5;

        public int maxEvolutionarySteps = 1000;
        public int numberOfIterations = 1;

        /// <summary>
        /// Counts the start symbol, so the default gives 18 further nonterminals.
        /// nonTerminalProductionsNumber is both the number of random initial rules and the crowding
        /// limit.
        /// </summary>
        public int nonTerminalSymbolsNumber = 19;
        public int nonTerminalProductionsNumber = 40;

        /// <summary>
        /// Size of the candidate pool for simplified crowding.
        /// </summary>
        public int reversedRouletteRuleCount = 5;

        public fGCS.MembershipFunctions.MembershipFunction fertilityMembershipFunction = new fGCS.MembershipFunctions.SFunction(0.1, 0.5, 0.9);
        public fGCS.TNorms.TNorm tNorm = new fGCS.TNorms.MinimalTNorm();
        public fGCS.SNorms.SNorm sNorm = new fGCS.SNorms.MaxSNorm();

        public FCYKType fCYKType = FCYKType.SIMPLE;
        public double   fThreshold = 0.5;


        public sGCSMode sMode = sGCSMode.BaumWelch;

        public double ROCStep = 0.01;

        public double parsingThreshold = 0.0;

        public static Settings loadFromXml(String filename)
        {
            XmlSerializer x = new XmlSerializer(typeof(Settings));
            using TextReader reader = new StreamReader(filename);
            // DTD processing is prohibited and no resolver is set, so the file cannot pull in
            // external entities.
            XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
            Settings r = (Settings)x.Deserialize(xmlReader);
            reader.Close();
            return r;
        }

        public void saveToXml(String filename)
        {
            XmlSerializer x = new XmlSerializer(typeof(Settings));
            // Overwrites any existing file at that path.
            TextWriter writer = new StreamWriter(filename);
            x.Serialize(writer, this);
            writer.Close();
        }

        public Settings getCopy()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                XmlSerializer x = new XmlSerializer(typeof(Settings));

                // Rewinds the stream before reading back what was just written; without this,
                // Deserialize would start at the end.
                x.Serialize(ms, this);
                ms.Position = 0;
                return (Settings)x.Deserialize(ms);
            }
        }
    }
}
