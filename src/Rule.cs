/*
 * Represents a production left -> right1 [right2], where a null right2 marks a one-symbol
 * (terminal) rule and otherwise it is a two-symbol rule. Besides symbols it carries an age and
 * per-pass statistics (proper and invalid usage counts, profit, debt) that CountFitess folds into
 * fitness and ResetUsagesAndPoints clears. Rules compare by symbol instance, hash by symbol
 * characters, and round-trip through the text form "A->BC". sRule extends cloning, saving and
 * descriptions through the virtual members.
 */
using System;
using System.Collections.Generic;
using GCS.GCSBase;
using GCS.GCSBase.Helpers;

namespace GCS
{
    [Serializable]
    public class Rule : ICloneable
    {
        protected Symbol left;
        protected Symbol right1;
        protected Symbol right2;
        protected double fitness;
        protected int usagesInProperParsing;
        protected int usagesInInvalidParsing;
        protected double profit;
        protected double debt;
        protected bool tmpUsed;
        private int age;

        public Rule(Symbol left, Symbol right1, Symbol right2)
        {
            this.left = left;
            this.right1 = right1;
            this.right2 = right2;
            basicInit();
        }

        public Rule(Symbol left, Symbol right1)
        {
            this.left = left;
            this.right1 = right1;
            this.right2 = null;
            basicInit();
        }

        /// <summary>
        /// Parses text such as "S-&gt;AB" against the given symbol list; an unknown symbol becomes
        /// null rather than throwing.
        /// </summary>
        public Rule(String StringToParse, List<Symbol> symbols)
        {
            Symbol[] parsedSymbols = symbolsFromParsedRule(StringToParse, symbols);
            left = parsedSymbols[0];
            right1 = parsedSymbols[1];
            right2 = parsedSymbols[2];
            basicInit();
        }
		
		public Rule()
        {
            basicInit();            
        }

        /// <summary>
        /// Resets only the usage counts and the flag; fitness, profit, debt and age start at their
        /// default zero.
        /// </summary>
        protected void basicInit()
        {
            usagesInInvalidParsing = 0;
            usagesInProperParsing = 0;
            tmpUsed = false;
        }

        #region getters and setters
        public Symbol Left
        {
            get { return left; }
            set { left = value; }
        }
        public Symbol Right1
        {
            get { return right1; }
            set { right1 = value; }
        }

        public Symbol Right2
        {
            get { return right2; }
            set { right2 = value; }
        }

        public double Fitness
        {
            get { return fitness; }
            set { fitness = value; }

        }

        public int UsagesInProperParsing
        {
            get { return usagesInProperParsing; }
            set { usagesInProperParsing = value; }
        }

        public int UsagesInInvalidParsing
        {
            get { return usagesInInvalidParsing; }
            set { usagesInInvalidParsing = value; }
        }

        public double Profit
        {
            get { return profit; }
            set { profit = value; }
        }

        public double Debt
        {
            get { return debt; }
            set { debt = value; }
        }

        public bool TmpUsed
        {
            get { return tmpUsed; }
            set { tmpUsed = value; }
        }

        public int Age
        {
            get { return age; }
            set { age = value; }
        }
        #endregion

        /// <summary>
        /// A rule with one right symbol counts as terminal whatever that symbol's type;
        /// isNonterminal is its exact negation.
        /// </summary>
        public Boolean isTerminal()
        {
            return right2 == null;
        }
        public Boolean isStart()
        {
            return left.isStart();
        }
        public Boolean isNonterminal()
        {
            return right2 != null;
        }

        /// <summary>
        /// Symbols are compared with ==, which Symbol does not overload, so two rules are equal
        /// only when they share the same Symbol instances, such as those findSymbolByString returns
        /// from one list.
        /// </summary>
        public override bool Equals(Object obj)
        {
            // If parameter is null return false.
            if (obj == null)
            {
                return false;
            }

            // If parameter cannot be cast to Rule return false.
            Rule p = obj as Rule;
            if ((Object)p == null)
            {
                return false;
            }

            // Return true if the fields match:
            return (right1 == p.right1) && (right2 == p.right2) && (left == p.left);
        }

        public Boolean Equals(Rule r)
        {
            if (r == null)
            {
                return false;
            }

            // Return true if the fields match:
            return (right1 == r.right1) && (right2 == r.right2) && (left == r.left);
        }

        /// <summary>
        /// Packs character codes into one int: S-&gt;a gives 83 + 1000*97 = 97083, and S-&gt;aB
        /// adds 1000000*66 for 66097083. Equal rules share instances and so share hashes; large
        /// codes make the product wrap in default unchecked arithmetic.
        /// </summary>
        public override int GetHashCode()
        {
            if (right2 == null)
                return left.Value + 1000 * right1.Value;
            else
                return left.Value + 1000 * right1.Value + 1000000 * right2.Value;
        }

        /// <summary>
        /// Right symbols are joined with no separator, which stays readable only because each
        /// symbol is one character.
        /// </summary>
        public override string ToString()
        {
            return left + "->" + right1 + ((right2 != null) ? right2.ToString() : "");
        }

        public virtual String saveToFileString()
        {
            return left + "->" + right1 + ((right2 != null) ? right2.ToString() : "");
        }

        /// <summary>
        /// Besides returning [left, right1, right2], it writes them into this rule's fields.
        /// "S-&gt;AB" splits into "S" and "AB": left is found by the first character of "S" and
        /// right1 is 'A'. Right2 becomes 'B' only when the right part has a second character;
        /// otherwise right2 keeps its current value. Text lacking "-&gt;" makes parts[1] throw.
        /// </summary>
        public Symbol[] symbolsFromParsedRule(String stringRule, List<Symbol> symbols)
        {
            stringRule = stringRule.Trim();
            String[] parts = stringRule.Split(new string[] { "->" }, StringSplitOptions.None);
            left = Symbol.findSymbolByString(symbols, parts[0]);
            right1 = Symbol.findSymbolByString(symbols, parts[1][0]);
            if (parts[1].Length > 1)
                right2 = Symbol.findSymbolByString(symbols, parts[1][1]);
            Symbol[] returnValue = new Symbol[3];
            returnValue[0] = left;
            returnValue[1] = right1;
            returnValue[2] = right2;
            return returnValue;
        }

        /// <summary>
        /// Copies only the symbol references; usage counts, profit, debt, fitness and age start
        /// fresh in the copy.
        /// </summary>
        public virtual Object Clone()
        {
            return new Rule(left, right1, right2);
        }

        /// <summary>
        /// Counts matching positions from 0 to 3 using Symbol.Equals (character and type), not
        /// instance identity, and two absent right2 also match. A-&gt;BC against A-&gt;BD scores 2.
        /// Left and Right1 of this rule must be non-null.
        /// </summary>
        public int SimilarityTo(Rule secondRule)
        {
            int similarity = 0;
            if (Left.Equals(secondRule.Left))
                similarity++;
            if (Right1.Equals(secondRule.Right1))
                similarity++;
            if (Right2 == null)
            {
                if (secondRule.Right2 == null)
                    similarity++;
            }
            else
            {
                if (Right2.Equals(secondRule.Right2))
                    similarity++;
            }
            return similarity;
        }

        public void ResetUsagesAndPoints()
        {
            usagesInProperParsing = 0;
            usagesInInvalidParsing = 0;
            profit = 0;
            debt = 0;
        }
		

        /// <summary>
        /// Fitness is a weighted average of two factors. f1 = wp*u_p / (wp*u_p + wn*u_n), or
        /// nonUsedRuleFitness for a never-used rule; with both weights 1, u_p=3 and u_n=1 give
        /// 0.75. f2 rescales profit - debt over ff_min..ff_max, landing in [0,1] when it lies
        /// between them, and is 0 when the two coincide. With classic and fertility weights 1,
        /// f1=0.75 and f2=0.25 give 0.5.
        /// </summary>
        public virtual void CountFitess(double ff_max, double ff_min, Settings settings)
        {
            //count the first factor of fittess - the proper parsing/ invalid paring
            double f1 = 0.0;
            if (usagesInInvalidParsing == 0 && usagesInProperParsing == 0)
                f1 = settings.nonUsedRuleFitness;
            else
                f1 = (settings.weightProperPrasedRule * usagesInProperParsing / (settings.weightProperPrasedRule * usagesInProperParsing + settings.weightNonproperParsedRule * usagesInInvalidParsing));

            //second factor
            double f2 = 0.0;
            if (ff_max - ff_min != 0)
                f2 = (profit - debt - ff_min) / (ff_max - ff_min);
				
			fitness = ((settings.weightClassicFitness*f1 + settings.weightFertilityFitness*f2) / ( settings.weightClassicFitness + settings.weightFertilityFitness));
			
        }

        /// <summary>
        /// Builds a fresh list on each call; ReportRule.fillRule stores the result for display.
        /// </summary>
        public virtual List<String> getDescriptionStrings()
        {
            List<string> descriptions = new List<string>();
            descriptions.Add("fitness (f): " + fitness);
            descriptions.Add("proper usages (u_p): " + usagesInProperParsing);
            descriptions.Add("invalid usages (u_n): " + usagesInInvalidParsing);
            descriptions.Add("profit (p): " + profit);
            descriptions.Add("debt (d): " + debt);
            descriptions.Add("age: " + age);

            return descriptions;
        }
    }
}
