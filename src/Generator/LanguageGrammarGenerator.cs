/*
 * Builds a random context-free grammar from requested counts of three rule shapes, then repairs it
 * until every nonterminal is both reachable from the start symbol and productive; it also parses a
 * textual grammar into the same model. generateLanguage drives the process: it adds rules one at a
 * time through the create*Rule methods, which draw symbols via getTerminal, getNonterminal and the
 * reachable and productive sets. After each accepted rule, refreshState recomputes the per-symbol
 * flags and rebuilds achievabilitySet and productivitySet from them. Once the rule budget is
 * spent, countReachCoefs scores the bad nonterminals and mergeTwoSymbols folds one into another
 * until both sets cover all nonterminals, with a snapshot saved after each step.
 */
using GCS.GCSBase.Helpers;
using GCS.General;
using System;
using System.Collections.Generic;
using System.Linq;


namespace GCS.Generator
{
    public class LanguageGrammarGenerator
    {
        #region External things

        /// <summary>
        /// Adds working flags used by the reachability and productivity passes; resetSymbol clears
        /// them all, and countReachFlags calls it on every nonterminal before each recomputation.
        /// </summary>
        public class GeneratorSymbol : Symbol
        {
            #region hyper variables
            /// <summary>
            /// Set once the reachability search has visited the symbol, so that symbol's rules are
            /// queued at most once per pass; achievable records the result of the search.
            /// </summary>
            public bool processedAchievability;
            public bool achievable;
            public bool productive;

            /// <summary>
            /// Scores written by countReachCoefs: the size of the group of unreached symbols
            /// reachable from this one, and the size of the group of unproductive nonterminals that
            /// lead to it. Both stay 0 for symbols that are already reachable or productive.
            /// </summary>
            public int nonAchievabilityCoef;
            public int nonProductivityCoef;
            #endregion

            public GeneratorSymbol(char value, SymbolType type)
                : base(value, type)
            {
                resetSymbol();
            }

            public void resetSymbol()
            {
                achievable = false;
                productive = false;
                processedAchievability = false;
                nonAchievabilityCoef = 0;
                nonProductivityCoef = 0;
            }
        }

        #region GeneratorRule
        /// <summary>
        /// Base for one production: a single left symbol and an ordered right side supplied by each
        /// subclass.
        /// </summary>
        public abstract class GeneratorRule
        {
            protected GeneratorSymbol mLeft;

            public GeneratorSymbol getLeftSymbol()
            {
                return mLeft;
            }

            public GeneratorRule(GeneratorSymbol left)
            {
                mLeft = left;
            }

            public abstract List<GeneratorSymbol> getRightSymbols();

            /// <summary>
            /// Rules are equal when their left symbols are Equals-equal and their right sides match
            /// position by position, so AB and BA differ. This is an overload, not an override of
            /// object.Equals, so List.Contains and List.Remove on rule lists still match by
            /// reference, while the Any lambdas below, which pass a GeneratorRule, use this
            /// comparison.
            /// </summary>
            public bool Equals(GeneratorRule s)
            {
                if (!s.mLeft.Equals(mLeft)) return false;
                List<GeneratorSymbol> otherRightSymbols = s.getRightSymbols();
                List<GeneratorSymbol> myRightSymbols = getRightSymbols();
                if (otherRightSymbols.Count != myRightSymbols.Count) return false;
                for (int i = 0; i < otherRightSymbols.Count; ++i)
                {
                    if (!otherRightSymbols[i].Equals(myRightSymbols[i])) return false;
                }
                return true;
            }

            /// <summary>
            /// Replaces only the left symbol here; subclasses call this first and then scan their
            /// own right sides. The return value tells mergeTwoSymbols whether the rule mentioned
            /// the symbol at all.
            /// </summary>
            public virtual bool replaceSymbol(GeneratorSymbol toReplace, GeneratorSymbol replaceWith)
            {
                if (mLeft.Equals(toReplace))
                {
                    mLeft = replaceWith;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Every shown subclass gives its copy its own right-side storage, so replaceSymbol on
            /// a copy leaves the source rule unchanged; mergeTwoSymbols relies on this to test a
            /// merge before committing it.
            /// </summary>
            public abstract GeneratorRule makeCopy();

            public abstract string printRule();

            /// <summary>
            /// True only when the right side holds exactly one symbol; IterationRule and BranchRule
            /// always return two, so they never qualify.
            /// </summary>
            public bool amIUnitRule()
            {
                return (getRightSymbols() != null && getRightSymbols().Count == 1);
            }
        }

        /// <summary>
        /// Right side is a terminal, then the given nonterminals, then another terminal, e.g. A →
        /// aBb with one nonterminal, or A → ab when the list is empty.
        /// </summary>
        public class ParenthesisRule : GeneratorRule
        {
            private List<GeneratorSymbol> mRightSymbols;

            public ParenthesisRule(GeneratorSymbol left, GeneratorSymbol terminal1, GeneratorSymbol terminal2, List<GeneratorSymbol> nonTerminalSymols)
                : base(left)
            {
                mRightSymbols = new List<GeneratorSymbol>();
                mRightSymbols.Add(terminal1);
                mRightSymbols.AddRange(nonTerminalSymols);
                mRightSymbols.Add(terminal2);
            }

            /// <summary>
            /// Copies the entries of an already assembled right side into a new list; makeCopy uses
            /// this form so the copy does not share the list.
            /// </summary>
            public ParenthesisRule(GeneratorSymbol left, List<GeneratorSymbol> rightSymbols)
                : base(left)
            {
                mRightSymbols = new List<GeneratorSymbol>();
                mRightSymbols.AddRange(rightSymbols);
            }

            public override List<GeneratorSymbol> getRightSymbols()
            {
                return mRightSymbols;
            }

            /// <summary>
            /// Every matching position is replaced, together with the left side, so replacing A by
            /// B in A → aAa gives B → aBa and returns true.
            /// </summary>
            public override bool replaceSymbol(GeneratorSymbol toReplace, GeneratorSymbol replaceWith)
            {
                bool replaced = base.replaceSymbol(toReplace, replaceWith);

                for (int i = 0; i < mRightSymbols.Count; ++i)
                {
                    if (mRightSymbols[i].Equals(toReplace))
                    {
                        replaced = true;
                        mRightSymbols[i] = replaceWith;
                    }
                }
                return replaced;
            }

            public override GeneratorRule makeCopy()
            {
                return new ParenthesisRule(mLeft, mRightSymbols);
            }

            /// <summary>
            /// Concatenates the symbols with no separators, relying on each symbol's ToString.
            /// </summary>
            public override string printRule()
            {
                string rule = mLeft + " → ";
                for (int i = 0; i < mRightSymbols.Count; ++i)
                {
                    rule += mRightSymbols[i].ToString();
                }
                return rule;
            }

        }

        /// <summary>
        /// Two-symbol right side made of one terminal and one nonterminal; mTerminalOnLeft fixes
        /// their order, giving either A → aB or A → Ba.
        /// </summary>
        public class IterationRule : GeneratorRule
        {
            private GeneratorSymbol mTerminal;
            private GeneratorSymbol mNonTerminal;
            private bool mTerminalOnLeft;
            

            /// <summary>
            /// Picks the order at random with Utils.randomBool.
            /// </summary>
            public IterationRule(GeneratorSymbol left, GeneratorSymbol terminal, GeneratorSymbol nonTerminal)
                : this(left, terminal, nonTerminal, global::GCS.GCSBase.Helpers.Utils.randomBool())
            {
            
            }

            public IterationRule(GeneratorSymbol left, GeneratorSymbol terminal, GeneratorSymbol nonTerminal, bool terminalOnLeft)
                : base(left)
            {
                mTerminal = terminal;
                mNonTerminal = nonTerminal;
                mTerminalOnLeft = terminalOnLeft;
            }


            /// <summary>
            /// Builds a fresh list on every call, so changing the returned list does not change the
            /// rule; replaceSymbol therefore works on the fields.
            /// </summary>
            public override List<GeneratorSymbol> getRightSymbols()
            {
                List<GeneratorSymbol> rightSymbols = new List<GeneratorSymbol>();

                if (mTerminalOnLeft)
                {
                    rightSymbols.Add(mTerminal);
                    rightSymbols.Add(mNonTerminal);
                }
                else
                {
                    rightSymbols.Add(mNonTerminal);
                    rightSymbols.Add(mTerminal);
                }
                return rightSymbols;
            }

            /// <summary>
            /// The two fields are checked independently, so a symbol stored in both is replaced in
            /// both places.
            /// </summary>
            public override bool replaceSymbol(GeneratorSymbol toReplace, GeneratorSymbol replaceWith)
            {
                bool replaced = base.replaceSymbol(toReplace, replaceWith);
                if (mNonTerminal.Equals(toReplace))
                {
                    replaced = true;
                    mNonTerminal = replaceWith;
                }

                if (mTerminal.Equals(toReplace))
                {
                    replaced = true;
                    mTerminal = replaceWith;
                }
                return replaced;
            }

            /// <summary>
            /// Passes mTerminalOnLeft through so the copy keeps the same order instead of drawing a
            /// new one.
            /// </summary>
            public override GeneratorRule makeCopy()
            {
                return new IterationRule(mLeft, mTerminal, mNonTerminal, mTerminalOnLeft);
            }

            public override string printRule()
            {
                List<GeneratorSymbol> right = getRightSymbols();
                return mLeft + " → " + right[0] + right[1];
            }
        }

        /// <summary>
        /// Right side of exactly two symbols given at construction; createBranchRule draws both
        /// from nonterminal sources.
        /// </summary>
        public class BranchRule : GeneratorRule
        {
            private List<GeneratorSymbol> mRightSymbols;

            public BranchRule(GeneratorSymbol left, GeneratorSymbol right1, GeneratorSymbol right2)
                : base(left)
            {
                mRightSymbols = new List<GeneratorSymbol>();
                mRightSymbols.Add(right1);
                mRightSymbols.Add(right2);
            }

            public override List<GeneratorSymbol> getRightSymbols()
            {
                return mRightSymbols;
            }

            /// <summary>
            /// Only indexes 0 and 1 are inspected, matching the two entries the constructor stores.
            /// </summary>
            public override bool replaceSymbol(GeneratorSymbol toReplace, GeneratorSymbol replaceWith)
            {
                bool replaced = base.replaceSymbol(toReplace, replaceWith);
                if (mRightSymbols[0].Equals(toReplace))
                {
                    replaced = true;
                    mRightSymbols[0] = replaceWith;
                }

                if (mRightSymbols[1].Equals(toReplace))
                {
                    replaced = true;
                    mRightSymbols[1] = replaceWith;
                }
                return replaced;
            }

            public override GeneratorRule makeCopy()
            {
                return new BranchRule(mLeft, mRightSymbols[0], mRightSymbols[1]);
            }

            public override string printRule()
            {
                return mLeft + " → " + mRightSymbols[0] + mRightSymbols[1];
            }
        }

        /// <summary>
        /// Right side of any length; parseStringToCfg builds every parsed rule as this type.
        /// </summary>
        public class GenericRule : GeneratorRule
        {
            private List<GeneratorSymbol> mRightSymbols;

            /// <summary>
            /// Copies the source rule's left symbol and right entries into a rule of this type.
            /// </summary>
            public GenericRule(GeneratorRule sourceRule)
                : base(sourceRule.getLeftSymbol())
            {
                mRightSymbols = new List<GeneratorSymbol>();
                mRightSymbols.AddRange(sourceRule.getRightSymbols());
            }

            public GenericRule(GeneratorSymbol left, GeneratorSymbol rightSymbol)
                : base(left)
            {
                mRightSymbols = new List<GeneratorSymbol>();
                mRightSymbols.Add(rightSymbol);
            }

            public GenericRule(GeneratorSymbol left, List<GeneratorSymbol> rightSymbols)
                : base(left)
            {
                mRightSymbols = new List<GeneratorSymbol>();
                mRightSymbols.AddRange(rightSymbols);
            }

            public override List<GeneratorSymbol> getRightSymbols()
            {
                return mRightSymbols;
            }

            public override bool replaceSymbol(GeneratorSymbol toReplace, GeneratorSymbol replaceWith)
            {
                bool replaced = base.replaceSymbol(toReplace, replaceWith);

                for (int i = 0; i < mRightSymbols.Count; ++i)
                {
                    if (mRightSymbols[i].Equals(toReplace))
                    {
                        replaced = true;
                        mRightSymbols[i] = replaceWith;
                    }
                }
                return replaced;
            }

            public override GeneratorRule makeCopy()
            {
                return new GenericRule(mLeft, mRightSymbols);
            }

            public override string printRule()
            {
                string rule = mLeft + " → ";
                for (int i = 0; i < mRightSymbols.Count; ++i)
                {
                    rule += mRightSymbols[i].ToString();
                }
                return rule;
            }
        }
        #endregion
        /// <summary>
        /// Plain container for the grammar being built. Both generateLanguage and the parser also
        /// place the start symbol in nonTerminalSymbols, so the per-nonterminal passes include it.
        /// </summary>
        public class GeneratorCFG
        {
            public List<GeneratorSymbol> terminalSymbols;
            public List<GeneratorSymbol> nonTerminalSymbols;
            public List<GeneratorRule> rules;
            public GeneratorSymbol startSymbol;

            public GeneratorCFG()
            {
                terminalSymbols = new List<GeneratorSymbol>();
                nonTerminalSymbols = new List<GeneratorSymbol>();
                rules = new List<GeneratorRule>();
            }
        }
        #endregion

        #region 2 statics
        /// <summary>
        /// Passed to Utils.randomInteger when choosing how many nonterminals go inside a
        /// parenthesis rule; the count used is one more than the drawn value.
        /// </summary>
        public const int MAX_NONTERMINALS_IN_PARENTHESIS = 1;
        /// <summary>
        /// Weight given to not-yet-created symbols in getTerminal and getNonterminal; at 1.0 the
        /// shouldGenerate ratio there equals 1 whatever the current count.
        /// </summary>
        public const double NEW_COEF = 1.0;
        #endregion

        /// <summary>
        /// Requested number of rules of each shape, fixed at construction; generateLanguage counts
        /// down local copies, so these values survive a run.
        /// </summary>
        private int mBranchProds;
        private int mParenthesisProds;
        private int mIterativeProds;

        private int mNTermSymbols;
        private int mTSymbols;
        private string mLangName;

        /// <summary>
        /// Next character to hand out for a new terminal or nonterminal; generateLanguage restarts
        /// them at 'a' and 'A', and each creation advances them by one character code.
        /// </summary>
        private char lastTerminalSymbol;
        private char lastNonTerminalSymbol;

        /// <summary>
        /// Nonterminals currently marked reachable and productive; fillSets rebuilds both from the
        /// flags after every refreshState, and the repair loop ends once both hold every
        /// nonterminal.
        /// </summary>
        List<GeneratorSymbol> achievabilitySet;
        List<GeneratorSymbol> productivitySet;

        private GeneratorCFG mCFG;
        /// <summary>
        /// Pass-through accessors to the lists in mCFG; they read whichever grammar mCFG holds at
        /// the time, so they follow the new one once generateLanguage replaces it.
        /// </summary>
        internal List<GeneratorRule> Rules { get { return mCFG.rules; } set { mCFG.rules = value; } }
        internal List<GeneratorSymbol> NonTerminalSymbols { get { return mCFG.nonTerminalSymbols; } set { mCFG.nonTerminalSymbols = value; } }
        internal List<GeneratorSymbol> TerminalSymbols { get { return mCFG.terminalSymbols; } set { mCFG.terminalSymbols = value; } }
        public GeneratorCFG MCFG { get { return mCFG; } set { mCFG = value; } }

        /// <summary>
        /// Created with this generator and used by generateLanguage to write a snapshot file for
        /// each step.
        /// </summary>
        private LanguageSaveManager mLanguageSaveManager;

        /// <summary>
        /// Numbers the snapshot files; generateLanguage does not reset it, so a second run
        /// continues counting from where the first ended.
        /// </summary>
        private int step = 0;

        public LanguageGrammarGenerator(int branchProds, int parenthesisProds, int iterativeProds, int nTermSymbols, int tSymbols, string langName)
        {
            mBranchProds = branchProds;
            mParenthesisProds = parenthesisProds;
            mIterativeProds = iterativeProds;

            mNTermSymbols = nTermSymbols;

            mTSymbols = tSymbols;

            mLangName = langName;
            mLanguageSaveManager = new LanguageSaveManager(this);
        }

        public void generateLanguage()
        {
            // Starts from a fresh grammar and empty sets, and resets the letter counters so a new
            // run reuses names starting from 'a' and 'A'.
            mCFG = new GeneratorCFG();

            achievabilitySet = new List<GeneratorSymbol>();
            productivitySet = new List<GeneratorSymbol>();

            lastTerminalSymbol = 'a';
            lastNonTerminalSymbol = 'A';

            mCFG.startSymbol = createtStartSymbol();
            mCFG.nonTerminalSymbols.Add(mCFG.startSymbol);

            int branchesRulesLeft = mBranchProds;
            int parenthesisRulesLeft = mParenthesisProds;
            int iterativeRulesLeft = mIterativeProds;

            // The first rule must be a parenthesis rule; without one, an error is logged and the
            // grammar is left holding only the start symbol.
            if (mParenthesisProds == 0)
            {
                global::GCS.General.Logger.Instance.logError(global::GCS.General.Logger.LANGUAGE_GENERATOR, "Wymagana co najmniej jedna reguła nawiasowa");
                return;
            }

            // This uses the productive-side variant while productivitySet is still empty, so the
            // rule has no nonterminals on its right, e.g. X → ab, where X is new or the start
            // symbol. That makes X productive, and the start symbol is always reachable, so
            // neither set is empty when the loop below draws from them. The rule list is empty, so
            // the duplicate check cannot reject this rule.
            createParenthesisRule(false);
            parenthesisRulesLeft--;

            mLanguageSaveManager.saveCFGFile(mLangName, "gen" + step + ".txt");

            // The counter for a shape drops only when a rule was actually added, so drawing an
            // exhausted shape or producing a duplicate just costs one pass. Every pass still
            // advances step and writes a snapshot.
            while (branchesRulesLeft + parenthesisRulesLeft + iterativeRulesLeft > 0)
            {
                // Values 0, 1 and 2 select parenthesis, branch and iteration rules.
                int branchTypeRule = Utils.randomInteger(3);

                if (branchTypeRule == 0 && parenthesisRulesLeft > 0)
                {
                    if (createParenthesisRule())
                        parenthesisRulesLeft--;
                }
                else if (branchTypeRule == 1 && branchesRulesLeft > 0)
                {
                    if (createBranchRule())
                        branchesRulesLeft--;
                }
                else if (branchTypeRule == 2 && iterativeRulesLeft > 0)
                {
                    if (createIterationRule())
                        iterativeRulesLeft--;

                }
                step++;
                mLanguageSaveManager.saveCFGFile(mLangName, "gen" + step + ".txt");
            }
            mLanguageSaveManager.saveCFGFile(mLangName, "gen-indicated" + step + ".txt");
            // The rule budget is spent; the repair phase now runs while any nonterminal is missing
            // from either set.
            refreshState();
            while ((mCFG.nonTerminalSymbols.Count != achievabilitySet.Count)
            || (mCFG.nonTerminalSymbols.Count != productivitySet.Count))
            {
                // Scores the bad symbols so the two merge candidates can be picked from them; a
                // rejected merge changes nothing, and the next pass draws again.
                countReachCoefs();

                // Whether or not the merge went through, refreshState below recomputes the sets
                // before the loop condition is checked again.
                mergeTwoSymbols(getTopNonAchievabilityCoefToMerge(),
                                getTopNonProductivityCoefToMerge());
                refreshState();
                step++;
                mLanguageSaveManager.saveCFGFile(mLangName, "gen" + step + ".txt");
            }
            mLanguageSaveManager.saveCFGFile(mLangName, "FINAL-" + step + ".txt");
        }

        /// <summary>
        /// Either reuses a random existing terminal or creates and registers a new one. With
        /// mTSymbols 4 and 2 terminals, shouldGenerate is (2 + 2 * 1.0) / 4 = 1.0 and the threshold
        /// is 2 / 1.0 = 2, so an existing terminal is reused only when Utils.randomDouble(4) + 1.0
        /// is below 2. More existing terminals raise the threshold and so favour reuse.
        /// </summary>
        private GeneratorSymbol getTerminal()
        {
            double shouldGenerate = (mCFG.terminalSymbols.Count + (mTSymbols - mCFG.terminalSymbols.Count) * NEW_COEF) / (mTSymbols);


            if ((Utils.randomDouble(mTSymbols) + NEW_COEF) < mCFG.terminalSymbols.Count / shouldGenerate)
            {
                return mCFG.terminalSymbols[Utils.randomInteger(mCFG.terminalSymbols.Count)];
            }
            else //chcemy stworzyć nowy
            {
                GeneratorSymbol s = createNewTerminal();
                mCFG.terminalSymbols.Add(s);
                return s;
            }
        }

        /// <summary>
        /// Makes the same choice as getTerminal for nonterminals, scaled by mNTermSymbols. A new
        /// nonterminal joins the grammar at once, even if the rule being built is later rejected.
        /// </summary>
        private GeneratorSymbol getNonterminal()
        {
            double shouldGenerate = (mCFG.nonTerminalSymbols.Count + (mNTermSymbols - mCFG.nonTerminalSymbols.Count) * NEW_COEF) / (mNTermSymbols);

            if ((Utils.randomDouble(mNTermSymbols) + NEW_COEF) < mCFG.nonTerminalSymbols.Count / shouldGenerate)
            {
                return mCFG.nonTerminalSymbols[Utils.randomInteger(mCFG.nonTerminalSymbols.Count)];
            }
            else //chcemy stworzyć nowy
            {
                GeneratorSymbol s = createNewNonTerminal();
                mCFG.nonTerminalSymbols.Add(s);
                return s;
            }
        }

        /// <summary>
        /// Returns null when the set is empty; the first rule in generateLanguage ensures it is not
        /// empty by the time the random rule loop calls this.
        /// </summary>
        private GeneratorSymbol getProductiveNonterminal()
        {
            if (productivitySet.Count == 0) return null;
            return productivitySet[Utils.randomInteger(productivitySet.Count)];

        }

        /// <summary>
        /// Returns null when the set is empty; after any refreshState the start symbol is in the
        /// set.
        /// </summary>
        private GeneratorSymbol getAchievableNonterminal()
        {
            if (achievabilitySet.Count == 0) return null;
            return achievabilitySet[Utils.randomInteger(achievabilitySet.Count)];
        }

        private bool createIterationRule()
        {
           return createIterationRule(Utils.randomBool());
        }

        /// <summary>
        /// The true variant grows the grammar from the reachable side: its left symbol is already
        /// reachable and its nonterminal may be new. The false variant grows it from the productive
        /// side: its nonterminal is already productive and its left symbol may be new. Either way,
        /// the new rule links a known part to possibly new symbols, and refreshState updates the
        /// flags as soon as the rule is added.
        /// </summary>
        private bool createIterationRule(bool leftVariant)
        {
            GeneratorSymbol left,terminal,nonterminal;
            if (leftVariant)
            {
                left = getAchievableNonterminal();
                nonterminal = getNonterminal();
            }
            else
            {
                left = getNonterminal();
                nonterminal = getProductiveNonterminal();
            }            
            terminal = getTerminal();
            
            // Uses the constructor that draws the order at random, so the same symbols can yield A
            // → aB or A → Ba.
            GeneratorRule newRule = new IterationRule(left, terminal, nonterminal);
            // A rule equal to an existing one is dropped, and false tells the caller not to count
            // it; symbols created during this attempt stay in the grammar.
            if (mCFG.rules.Any(rule => rule.Equals(newRule)))
                return false;
                        
            mCFG.rules.Add(newRule);
            refreshState();
            return true;

        }

        private bool createBranchRule()
        {
            return createBranchRule(Utils.randomBool());
        }
        /// <summary>
        /// Same two variants as createIterationRule, with both right symbols drawn from the same
        /// source, so the same symbol can appear twice, e.g. A → BB.
        /// </summary>
        private bool createBranchRule(bool leftVariant)
        {
            GeneratorSymbol left, right1, right2;
            if (leftVariant)
            {
                left = getAchievableNonterminal();
                right1 = getNonterminal();
                right2 = getNonterminal();
            }
            else
            {
                left = getNonterminal();
                right1 = getProductiveNonterminal();
                right2 = getProductiveNonterminal();
            }

            
            GeneratorRule newRule = new BranchRule(left, right1, right2);
            if (mCFG.rules.Any(rule => rule.Equals(newRule)))
                return false;
            mCFG.rules.Add(newRule);
            refreshState();
            return true;
        }

        private bool createParenthesisRule()
        {
            return createParenthesisRule(Utils.randomBool());
        }
        /// <summary>
        /// The productive-side branch checks productivitySet before drawing, so the very first
        /// rule, made before any symbol is productive, gets an empty middle instead of null
        /// entries.
        /// </summary>
        private bool createParenthesisRule(bool leftVariant)
        {
            List<GeneratorSymbol> rightList = new List<GeneratorSymbol>();
            GeneratorSymbol left, terminal1, terminal2;

            if (leftVariant)
            {
                left = getAchievableNonterminal();
                for (int i = 0, count = Utils.randomInteger(MAX_NONTERMINALS_IN_PARENTHESIS) + 1; i < count; ++i)
                {
                    rightList.Add(getNonterminal());
                }
            }
            else
            {
                left = getNonterminal();
                if (productivitySet.Count > 0)
                {
                    for (int i = 0, count = Utils.randomInteger(MAX_NONTERMINALS_IN_PARENTHESIS) + 1; i < count; ++i)
                    {
                        rightList.Add(getProductiveNonterminal());
                    }
                }
            }
            // Both terminals are drawn independently and may be the same symbol, e.g. A → aBa.
            terminal1 = getTerminal();
            terminal2 = getTerminal();
            GeneratorRule newRule = new ParenthesisRule(left, terminal1, terminal2, rightList);
            if (mCFG.rules.Any(rule => rule.Equals(newRule)))
                return false;
            mCFG.rules.Add(newRule);
            refreshState();
            return true;
        }

        /// <summary>
        /// Hands out 'a', then 'b', and so on, one character per call.
        /// </summary>
        private GeneratorSymbol createNewTerminal()
        {
            GeneratorSymbol s = new GeneratorSymbol(lastTerminalSymbol, SymbolType.stTerminal);
            lastTerminalSymbol++;
            return s;
        }

        private GeneratorSymbol createNewNonTerminal()
        {
            GeneratorSymbol s = new GeneratorSymbol(lastNonTerminalSymbol, SymbolType.stNonterminal);
            lastNonTerminalSymbol++;
            return s;
        }

        /// <summary>
        /// The start symbol uses Consts.START_SYMBOL and type stStart, apart from the letter
        /// counters.
        /// </summary>
        private GeneratorSymbol createtStartSymbol()
        {
            return new GeneratorSymbol(Consts.START_SYMBOL, SymbolType.stStart);
        }

        /// <summary>
        /// Must run after every change to the rules or the symbol list, because the create methods
        /// and the repair loop both read the sets it rebuilds.
        /// </summary>
        private void refreshState()
        {
            countReachFlags();
            fillSets();
        }

        /// <summary>
        /// Recomputes the flags from scratch: reachability by a breadth-first search from the start
        /// symbol's rules, then productivity by repeated passes until nothing changes.
        /// </summary>
        private void countReachFlags()
        {
            // Only nonterminals are reset here; terminals are marked productive below, and their
            // reachability flags are never cleared.
            foreach (GeneratorSymbol i in mCFG.nonTerminalSymbols) i.resetSymbol();
            mCFG.startSymbol.achievable = true;
            mCFG.startSymbol.processedAchievability = true;
            // Terminals count as productive, which seeds the fixed-point loop below.
            foreach (GeneratorSymbol i in mCFG.terminalSymbols)
            {
                i.productive = true;
            }

            // Queue of rules to expand: each rule's right symbols become reachable, and each newly
            // reached symbol adds its own rules to the queue.
            List<GeneratorRule> toQueue = new List<GeneratorRule>();
            toQueue.AddRange(getRulesWithLeft(mCFG.startSymbol));
            while (toQueue.Count > 0)
            {
                GeneratorRule currentRule = toQueue[0];
                toQueue.RemoveAt(0);
                foreach (GeneratorSymbol symbol in currentRule.getRightSymbols())
                {
                    if (!symbol.processedAchievability)
                    {
                        symbol.processedAchievability = true;
                        symbol.achievable = true;
                        addUniqueToList(toQueue, getRulesWithLeft(symbol));
                    }
                }
            }

            bool changed;

            // Marks a left symbol productive once some rule for it has only productive right
            // symbols. Example: with A → aB listed before B → b, the first pass skips A → aB,
            // marks B and reports a change; the second pass marks A; the third finds nothing new
            // and ends the loop. A rule with an empty right side makes its left symbol productive
            // at once.
            do
            {
                changed = false;

                foreach (GeneratorRule rule in mCFG.rules)
                {
                    bool ok = true;
                    if (!rule.getLeftSymbol().productive)
                    {
                        foreach (GeneratorSymbol g in rule.getRightSymbols())
                        {
                            if (!g.productive)
                            {
                                ok = false;
                                break; //wez nastepna regule
                            }
                        }
                        if (ok)
                        {
                            rule.getLeftSymbol().productive = true;
                            changed = true;
                        }
                    }
                }

            } while (changed);
        }

        /// <summary>
        /// Rebuilds both sets from the flags, in nonTerminalSymbols order; the start symbol is in
        /// that list and always flagged reachable, so it is always in achievabilitySet.
        /// </summary>
        private void fillSets()
        {
            achievabilitySet.Clear();
            productivitySet.Clear();
            foreach (GeneratorSymbol s in mCFG.nonTerminalSymbols)
            {
                if (s.achievable) achievabilitySet.Add(s);
                if (s.productive) productivitySet.Add(s);
            }
        }

        /// <summary>
        /// Scores each unreachable nonterminal by how many symbols with a false achievable flag it
        /// can reach through rules, itself included, found by breadth-first search. Right sides
        /// include terminals, so an unreached terminal is counted too. Example: unreachable B and C
        /// with only B → C and C → B both score 2.
        /// </summary>
        private void countReachCoefs()
        {
            foreach (GeneratorSymbol s in mCFG.nonTerminalSymbols)
            {
                s.nonAchievabilityCoef = 0;
                if (s.achievable) continue;

                List<GeneratorRule> toQueue = new List<GeneratorRule>();
                toQueue.AddRange(getRulesWithLeft(s));

                List<GeneratorSymbol> checkedList = new List<GeneratorSymbol>();
                checkedList.Add(s);

                while (toQueue.Count > 0)
                {
                    GeneratorRule currentRule = toQueue[0];
                    toQueue.RemoveAt(0);
                    foreach (GeneratorSymbol symbol in currentRule.getRightSymbols())
                    {
                        if ((!symbol.achievable) && (!checkedList.Contains(symbol)))
                        {
                            checkedList.Add(symbol);
                            addUniqueToList(toQueue, getRulesWithLeft(symbol));
                        }
                    }
                }

                s.nonAchievabilityCoef = checkedList.Count;
            }

            // The second score walks rules backwards, from an unproductive nonterminal to the
            // unproductive left symbols of rules that use it, and then to rules that use those.
            // Example: with C unproductive and rules A → aC and B → Ab, where A and B are
            // unproductive too, C scores 3 (C, A, B).
            foreach (GeneratorSymbol s in mCFG.nonTerminalSymbols)
            {
                s.nonProductivityCoef = 0;
                if (s.productive) continue;

                List<GeneratorRule> toQueue = new List<GeneratorRule>();
                toQueue.AddRange(getRulesWithRight(s));

                List<GeneratorSymbol> checkedList = new List<GeneratorSymbol>();
                checkedList.Add(s);

                while (toQueue.Count > 0)
                {
                    GeneratorRule currentRule = toQueue[0];
                    toQueue.RemoveAt(0);
                    GeneratorSymbol symbol = currentRule.getLeftSymbol();
                    if ((!symbol.productive) && (!checkedList.Contains(symbol)))
                    {
                        checkedList.Add(symbol);
                        addUniqueToList(toQueue, getRulesWithRight(symbol));
                    }
                }

                s.nonProductivityCoef = checkedList.Count;
            }
        }

        /// <summary>
        /// The symbol that is kept is chosen at random; a merge that would remove the start symbol
        /// is rejected. Every rule that mentions the removed symbol is copied and rewritten, and
        /// the originals are left untouched until all checks pass. A symbol drawn as both
        /// candidates is unreachable or unproductive, so it is removed with every rule that
        /// mentions it.
        /// </summary>
        private bool mergeTwoSymbols(GeneratorSymbol firstSymbol, GeneratorSymbol secondSymbol)
        {
            GeneratorSymbol toRemove, toReplaceWith;
            if (global::GCS.GCSBase.Helpers.Utils.randomBool())
            {
                toRemove = firstSymbol;
                toReplaceWith = secondSymbol;
            }
            else
            {
                toRemove = secondSymbol;
                toReplaceWith = firstSymbol;
            }
            if (toRemove.Equals(mCFG.startSymbol))
                return false;
            // First pass: copy every rule and rewrite the copy; a rule that mentioned toRemove is
            // marked for removal, and its rewritten copy is kept.
            List<GeneratorRule> mergedRules = new List<GeneratorRule>();
            List<GeneratorRule> toRemoveRules = new List<GeneratorRule>();
            foreach (GeneratorRule rule in mCFG.rules)
            {
                GeneratorRule r = rule.makeCopy();
                if (r.replaceSymbol(toRemove, toReplaceWith))
                {
                    toRemoveRules.Add(rule);
                    mergedRules.Add(r);
                }
            }
            // Rejects the merge when a rewritten rule would duplicate a rule that stays. Example:
            // merging C into B with B → aB and C → aB present turns the latter into B → aB, which
            // equals the kept rule.
            foreach (GeneratorRule mergedRule in mergedRules)
            {
                foreach (GeneratorRule rule in mCFG.rules)
                {
                    if (!toRemoveRules.Contains(rule))
                        if (rule.Equals(mergedRule))
                        {
                            return false;
                        }
                }
            }
            // Also rejects the merge when two rewritten rules collapse into one, e.g. C → aB and C
            // → aC both becoming B → aB when C is replaced by B.
            for (int i = 0; i < mergedRules.Count - 1; ++i)
            {
                for (int j = i + 1; j < mergedRules.Count; ++j)
                {
                    if (mergedRules[i].Equals(mergedRules[j]))
                        return false;
                }
            }

            // The grammar changes only after both checks pass: the originals are removed by
            // reference, and the rewritten copies are added unless the symbol is being dropped.
            foreach (GeneratorRule toRem in toRemoveRules)
            {
                mCFG.rules.Remove(toRem);
            }

            if (!toRemove.Equals(toReplaceWith))
                mCFG.rules.AddRange(mergedRules);

            // No remaining rule mentions toRemove, since every rule that did was replaced or
            // dropped.
            mCFG.nonTerminalSymbols.Remove(toRemove);

            return true;
        }

        /// <summary>
        /// Picks one merge candidate from the unreachable nonterminals. The list is sorted in
        /// ascending order, so the candidates kept are those tied for the lowest score, and one of
        /// them is chosen at random. When every nonterminal is reachable, a random reachable
        /// nonterminal is returned instead.
        /// </summary>
        private GeneratorSymbol getTopNonAchievabilityCoefToMerge()
        {
            List<GeneratorSymbol> topAchievabilityCoefList = getTopNonAchievabilityCoef();
            if (topAchievabilityCoefList.Count == 0)
            {
                return achievabilitySet[Utils.randomInteger(achievabilitySet.Count)];
            }
            List<GeneratorSymbol> returnList = new List<GeneratorSymbol>();

            returnList.AddRange(topAchievabilityCoefList.Where(s => s.nonAchievabilityCoef == topAchievabilityCoefList[0].nonAchievabilityCoef));

            return returnList[Utils.randomInteger(returnList.Count)];
        }

        /// <summary>
        /// Mirror of the method above for unproductive nonterminals; when every nonterminal is
        /// productive, a random productive nonterminal is returned.
        /// </summary>
        private GeneratorSymbol getTopNonProductivityCoefToMerge()
        {
            List<GeneratorSymbol> topProductivityCoefList = getTopNonProductivityCoef();
            if (topProductivityCoefList.Count == 0)
            {
                return productivitySet[Utils.randomInteger(productivitySet.Count)];
            }

            List<GeneratorSymbol> returnList = new List<GeneratorSymbol>();
            returnList.AddRange(topProductivityCoefList.Where(s => s.nonProductivityCoef == topProductivityCoefList[0].nonProductivityCoef));

            return returnList[Utils.randomInteger(returnList.Count)];
        }

        /// <summary>
        /// Unreachable nonterminals, found by removing the reachable set from a copy of the full
        /// list, in ascending score order.
        /// </summary>
        private List<GeneratorSymbol> getTopNonAchievabilityCoef()
        {
            List<GeneratorSymbol> returnList = new List<GeneratorSymbol>();

            returnList.AddRange(mCFG.nonTerminalSymbols);

            foreach (GeneratorSymbol s in achievabilitySet)
                returnList.Remove(s);

            returnList.Sort((x, y) => x.nonAchievabilityCoef.CompareTo(y.nonAchievabilityCoef));


            return returnList;
        }

        /// <summary>
        /// Unproductive nonterminals, found the same way, in ascending order of
        /// nonProductivityCoef.
        /// </summary>
        private List<GeneratorSymbol> getTopNonProductivityCoef()
        {
            List<GeneratorSymbol> returnList = new List<GeneratorSymbol>();

            returnList.AddRange(mCFG.nonTerminalSymbols);

            foreach (GeneratorSymbol s in productivitySet)
                returnList.Remove(s);

            returnList.Sort((x, y) => x.nonProductivityCoef.CompareTo(y.nonProductivityCoef));


            return returnList;
        }

        /// <summary>
        /// Adds each rule not already present; Contains matches rules by reference here, so equal
        /// but distinct rule objects can both be queued.
        /// </summary>
        private void addUniqueToList(List<GeneratorRule> container, List<GeneratorRule> toAdd)
        {
            foreach (GeneratorRule r in toAdd)
            {
                if (!container.Contains(r))
                    container.Add(r);
            }
        }

        /// <summary>
        /// Same as above for symbols, using the list's default equality.
        /// </summary>
        private void addUniqueToList(List<GeneratorSymbol> container, List<GeneratorSymbol> toAdd)
        {
            foreach (GeneratorSymbol r in toAdd)
            {
                if (!container.Contains(r))
                    container.Add(r);
            }
        }

        /// <summary>
        /// Rules whose left symbol equals the given one, in rule-list order.
        /// </summary>
        private List<GeneratorRule> getRulesWithLeft(GeneratorSymbol left)
        {
            List<GeneratorRule> returnRules = new List<GeneratorRule>();
            foreach (GeneratorRule rule in mCFG.rules)
            {
                if (rule.getLeftSymbol().Equals(left))
                    returnRules.Add(rule);
            }
            return returnRules;
        }


        /// <summary>
        /// Rules that mention the symbol anywhere on the right; the break adds each rule only once,
        /// even when the symbol appears in it several times.
        /// </summary>
        private List<GeneratorRule> getRulesWithRight(GeneratorSymbol right)
        {
            List<GeneratorRule> returnRules = new List<GeneratorRule>();
            foreach (GeneratorRule rule in mCFG.rules)
            {
                foreach (GeneratorSymbol s in rule.getRightSymbols())
                    if (s.Equals(right))
                    {
                        returnRules.Add(rule);
                        break;
                    }
            }
            return returnRules;
        }

        /// <summary>
        /// The input format separates rules with '#' and sides with '*'. White space around a piece
        /// is ignored. A piece is skipped unless it splits into exactly two non-empty sides and its
        /// left side is a single '$' or uppercase letter.
        /// </summary>
        public static GeneratorCFG parseStringToCfg(string stringyCfg)
        {
            GeneratorCFG cfg = new GeneratorCFG();
            string[] rules = stringyCfg.Split(new char[] { '#' });
            List<char> leftSides = new List<char>();
            List<string> rightSides = new List<string>();

            foreach (string s in rules)
            {
                // Only the whole piece is trimmed, not each side, so 'A*aB' is accepted while 'A *
                // aB' is skipped because its left side 'A ' has two characters. RemoveEmptyEntries
                // lets 'A**aB' split into two sides, while 'A*a*B' gives three and is skipped.
                string[] sides = s.Trim().Split(new string[] { "*" }, StringSplitOptions.RemoveEmptyEntries);
                if (sides.Length != 2) continue;
                if (sides[0].Length != 1 || !(sides[0][0] == Consts.START_SYMBOL || Char.IsUpper(sides[0][0]))) continue;
                leftSides.Add(sides[0][0]);
                rightSides.Add(sides[1]);
            }
            HashSet<char> terminalCharList = new HashSet<char>();
            HashSet<char> nonTerminalCharList = new HashSet<char>();
            char? startSymbol = null;

            // Collects every distinct symbol character of the accepted pieces: the START_SYMBOL
            // character is kept apart, uppercase letters become nonterminals and lowercase letters
            // terminals. Any other character falls into neither set.
            for (int i = 0; i < leftSides.Count; ++i)
            {
                List<char> symbolList = new List<char>();
                symbolList.Add(leftSides[i]);
                symbolList.AddRange(rightSides[i]);
                foreach (char c in symbolList)
                {
                    if (c.Equals(Consts.START_SYMBOL))
                        startSymbol = c;
                    else if (Char.IsUpper(c))
                        nonTerminalCharList.Add(c);
                    else if (Char.IsLower(c))
                        terminalCharList.Add(c);
                }
            }

            List<char> terminalChars = new List<char>();
            List<char> nonTerminalChars = new List<char>();

            List<GeneratorSymbol> terminalSymbols = new List<GeneratorSymbol>();
            List<GeneratorSymbol> nonTerminalSymbols = new List<GeneratorSymbol>();

            GeneratorSymbol startSymbolGenerator = null;


            terminalChars.AddRange(terminalCharList);
            nonTerminalChars.AddRange(nonTerminalCharList);

            for (int i = 0; i < terminalChars.Count; ++i)
            {
                terminalSymbols.Add(new GeneratorSymbol(terminalChars[i], SymbolType.stTerminal));
            }

            for (int i = 0; i < nonTerminalChars.Count; ++i)
            {
                nonTerminalSymbols.Add(new GeneratorSymbol(nonTerminalChars[i], SymbolType.stNonterminal));
            }



            // The start symbol is appended last to both nonterminal lists, keeping characters and
            // symbols at matching indexes so IndexOf on the characters finds the right object,
            // including on right sides. If the input has no start character, the returned
            // grammar's startSymbol is null.
            if (startSymbol != null)
            {
                startSymbolGenerator = new GeneratorSymbol((char)startSymbol, SymbolType.stStart);
                nonTerminalChars.Add((char)startSymbol);
                nonTerminalSymbols.Add(startSymbolGenerator);
            }

            List<GeneratorRule> outputRuleList = new List<GeneratorRule>();

            // Builds one GenericRule per accepted piece, sharing one symbol object per character.
            // A right-side character that is neither a letter case nor the start character is in
            // neither list, so terminalChars.IndexOf returns -1 and the list indexer throws
            // ArgumentOutOfRangeException.
            for (int i = 0; i < leftSides.Count; ++i)
            {
                GeneratorSymbol left;
                List<GeneratorSymbol> rightSide = new List<GeneratorSymbol>();
                if (leftSides[i].Equals(startSymbol))
                    left = startSymbolGenerator;
                else
                    left = nonTerminalSymbols[nonTerminalChars.IndexOf(leftSides[i])];

                for (int j = 0; j < rightSides[i].Length; ++j)
                {
                    int index = nonTerminalChars.IndexOf(rightSides[i][j]);
                    if (index != -1)
                        rightSide.Add(nonTerminalSymbols[index]);
                    else
                        rightSide.Add(terminalSymbols[terminalChars.IndexOf(rightSides[i][j])]);
                }
                outputRuleList.Add(new GenericRule(left, rightSide));
            }
            cfg.nonTerminalSymbols = nonTerminalSymbols;
            cfg.terminalSymbols = terminalSymbols;
            cfg.startSymbol = startSymbolGenerator;
            cfg.rules = outputRuleList;
            return cfg;
        }

    }
}
