/*
 * Extends Rule with a probability that is written after " P=" in saved text and ToString, read
 * back by the parsing constructor, and kept by Clone and in the description lines.
 */
using System;
using System.Collections.Generic;
using GCS.UI;

namespace GCS
{
    /// <summary>
    /// Rule with a probability.
    /// </summary>
    [Serializable]
    public class sRule : Rule, ICloneable
    {
        private double probability;

        public double Probability
        {
            get { return probability; }
            set { probability = value; }
        }


        public sRule(Symbol left, Symbol right1, Symbol right2, double prob): base(left,right1,right2)
        {            
            probability = prob;     
        }

        public sRule(Symbol left, Symbol right1, double prob)
            : base(left, right1)
        {
            probability = prob;            
        }

         /// <summary>
         /// For "S-&gt;AB P=0.3" the symbols come from the base parser, and the part after the
         /// first space splits at '=' to give 0.3; with no space the probability defaults to 0.5.
         /// double.Parse follows the current culture, like the number concatenated in
         /// saveToFileString.
         /// </summary>
         public sRule(String StringToParse, List<Symbol> symbols)
        {
            Symbol[] parsedSymbols = symbolsFromParsedRule(StringToParse, symbols);
            left = parsedSymbols[0];
            right1 = parsedSymbols[1];
            right2 = parsedSymbols[2];
            String[] parts = StringToParse.Split(' ');
            if (parts.Length > 1)
            {
                String[] probabilityParts = parts[1].Split('=');
                probability = double.Parse(probabilityParts[1]);
            }
            else
                probability = 0.5;
            basicInit();
        }


        public override String saveToFileString()
        {
            return left + "->" + right1 + ((right2 != null) ? right2.ToString() : "") + " P=" + probability;
        }

		
		/// <summary>
		/// Leaves probability at 0.
		/// </summary>
		public sRule()
		{
		}
		
        public override Object Clone()
        {
            return new sRule(left, right1, right2, probability);
        }

        public override List<String> getDescriptionStrings()
        {
            List<string> descriptions = base.getDescriptionStrings();
            descriptions.Add("probability (P): " + probability);
            return descriptions;
        }

        /// <summary>
        /// Rounds to at most two decimals for display, so 0.456 shows as 0.46, while
        /// saveToFileString keeps full precision.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + " P=" + String.Format("{0:0.##}", probability); 
        }
    }
}
