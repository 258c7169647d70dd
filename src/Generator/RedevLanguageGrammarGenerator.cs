/*
 * Builds a random context-free grammar and saves it to a file. The first constructor derives the
 * counts of each production category from a single complexity number. The second takes those
 * counts directly. generateLanguage resets the working state, creates every terminal-only rule
 * first, then picks among branch, parenthesis-with-nonterminal and iterative rules at random until
 * each counter reaches zero. It then turns the newest nonterminal into the start symbol and writes
 * the grammar through the save manager. createRule is shared by every category: it picks a schema,
 * decides which symbols are new or reused, and feeds "hanging" nonterminals (ones with a rule but
 * no reference yet) into the remaining slots; parseStringToCfg builds the same GeneratorCFG
 * structure from text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GCS.GCSBase.Helpers;
using GCS.General;

namespace GCS.Generator
{
    public class RedevLanguageGrammarGenerator
    {
        /// <summary>
        /// Weight for creating a new symbol in getTerminal and getNonTerminal; at 1 the normalising
        /// factor there is always 1.
        /// </summary>
        public const double NEW_COEF = 1;
        public class GeneratorSymbol : Symbol
        {
            public GeneratorSymbol(char value, SymbolType type)
                : base(value, type)
            {
                resetSymbol();
            }

            public void resetSymbol()
            {
            }
        }
        /// <summary>
        /// A rule is one left symbol plus an ordered right side; each subclass decides how it
        /// stores that right side.
        /// </summary>
        public abstract class GeneratorRule
        {
            protected GeneratorSymbol mLeft;
            public abstract List<GeneratorSymbol> getRightSymbols();
            public abstract GeneratorRule makeCopy();
            public abstract string printRule();

            public GeneratorSymbol getLeftSymbol()
            {
                return mLeft;
            }

            public GeneratorRule(GeneratorSymbol left)
            {
                mLeft = left;
            }

            /// <summary>
            /// This is an overload, not an override of object.Equals, so it runs only where the
            /// argument is typed as GeneratorRule, as in the duplicate check in createRule. Left
            /// sides must match and right sides must match position by position, using each
            /// symbol's Equals.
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
            /// Compares against a Rule holding at most two right symbols. A one-symbol right side
            /// matches only when Right2 is null, a two-symbol one must match both positions, and
            /// any longer or empty right side returns false.
            /// </summary>
            public bool Equals(Rule s)
            {
                if (!mLeft.Equals(s.Left)) return false;

                List<GeneratorSymbol> myRightSymbols = getRightSymbols();
                if (myRightSymbols.Count == 1 && s.Right2 == null)
                {
                    return myRightSymbols[0].Equals(s.Right1);
                }
                else if (myRightSymbols.Count == 2)
                {
                    return myRightSymbols[0].Equals(s.Right1) && myRightSymbols[1].Equals(s.Right2);
                }
                return false;
            }

            // does not check for when all occurances on rightside are replaced 
            public virtual bool replaceSymbol(GeneratorSymbol toReplace, GeneratorSymbol replaceWith)
            {
                // Only the left side is handled here; each subclass then replaces matching right
                // symbols as well and ORs the result.
                if (mLeft.Equals(toReplace))
                {
                    mLeft = replaceWith;
                    return true;
                }

                return false;
            }

            public bool amIUnitRule()
            {
                // True for exactly one right symbol, e.g. A → b or A → B.
                return getRightSymbols() != null && getRightSymbols().Count == 1;
            }

            public bool amITerminalRule()
            {
                List<GeneratorSymbol> rightSymbols = getRightSymbols();
                // An empty right side has no nonterminal, so it counts as terminal.
                foreach (GeneratorSymbol s in rightSymbols)
                {
                    if (s.isNonterminal()) return false;
                }
                return true;
            }
        }
        public class ParenthesisRule : GeneratorRule
        {
            private List<GeneratorSymbol> mRightSymbols;
            /// <summary>
            /// The right side is laid out as terminal1, then every given nonterminal in order, then
            /// terminal2, e.g. ( A B ).
            /// </summary>
            public ParenthesisRule(GeneratorSymbol left, GeneratorSymbol terminal1, GeneratorSymbol terminal2, List<GeneratorSymbol> nonTerminalSymols) : base(left)
            {
                mRightSymbols = new List<GeneratorSymbol>();
                mRightSymbols.Add(terminal1);
                mRightSymbols.AddRange(nonTerminalSymols);
                mRightSymbols.Add(terminal2);
            }
            public ParenthesisRule(GeneratorSymbol left, List<GeneratorSymbol> rightSymbols) : base(left)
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
                for (int i = 0; i < mRightSymbols.Count; i++)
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
                // The constructor copies the list into a new one, so the copy can have symbols
                // replaced without touching this rule, while the symbol objects themselves are
                // shared.
                return new ParenthesisRule(mLeft, mRightSymbols);
            }
            public override string printRule()
            {
                // Symbols are concatenated with no separator, e.g. "A → aBb".
                string rule = mLeft + " → ";
                for (int i = 0; i < mRightSymbols.Count; i++)
                {
                    rule += mRightSymbols[i];
                }
                return rule;
            }
        }
        public class IterationRule : GeneratorRule
        {
            private GeneratorSymbol mTerminal;
            private GeneratorSymbol mNonTerminal;
            private bool mTerminalOnLeft;
            /// <summary>
            /// With no order given, whether the terminal comes first is drawn at random.
            /// </summary>
            public IterationRule(GeneratorSymbol left, GeneratorSymbol terminal, GeneratorSymbol nonTerminal) : this(left, terminal, nonTerminal, Utils.randomBool()) { }
            public IterationRule(GeneratorSymbol left, GeneratorSymbol terminal, GeneratorSymbol nonTerminal, bool terminalOnLeft) : base(left)
            {
                mTerminal = terminal; mNonTerminal = nonTerminal; mTerminalOnLeft = terminalOnLeft;
            }
            public override List<GeneratorSymbol> getRightSymbols()
            {
                // A fresh list is built on every call, so changing the returned list does not
                // change the rule; order follows mTerminalOnLeft, e.g. aB when true and Ba when
                // false.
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
            public override bool replaceSymbol(GeneratorSymbol toReplace, GeneratorSymbol replaceWith)
            {
                bool replaced = base.replaceSymbol(toReplace, replaceWith);
                // The nonterminal and the terminal are both checked, so replacing a symbol that
                // fills both slots changes both.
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
            public override GeneratorRule makeCopy()
            {
                return new IterationRule(mLeft, mTerminal, mNonTerminal, mTerminalOnLeft);
            }
            public override string printRule()
            {
                List<GeneratorSymbol> r = getRightSymbols();
                return mLeft + " → " + r[0] + r[1];
            }
        }
        public class BranchRule : GeneratorRule
        {
            private List<GeneratorSymbol> mRightSymbols;
            /// <summary>
            /// The right side is always exactly two symbols, which replaceSymbol and printRule
            /// index directly.
            /// </summary>
            public BranchRule(GeneratorSymbol left, GeneratorSymbol right1, GeneratorSymbol right2) : base(left)
            {
                mRightSymbols = new List<GeneratorSymbol>();
                mRightSymbols.Add(right1);
                mRightSymbols.Add(right2);
            }
            public override List<GeneratorSymbol> getRightSymbols()
            {
                return mRightSymbols;
            }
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
                // Passes the two symbols rather than the list, so the copy gets its own list.
                return new BranchRule(mLeft, mRightSymbols[0], mRightSymbols[1]);
            }
            public override string printRule()
            {
                return mLeft + " → " + mRightSymbols[0] + mRightSymbols[1];
            }
        }
        /// <summary>
        /// This is the only rule type createRule and parseStringToCfg build. Every constructor
        /// copies the given symbols into a new list.
        /// </summary>
        public class GenericRule : GeneratorRule
        {
            List<GeneratorSymbol> mRightSymbols;
            public GenericRule(GeneratorRule sourceRule) : base(sourceRule.getLeftSymbol()) {
                mRightSymbols = new List<GeneratorSymbol>();
                mRightSymbols.AddRange(sourceRule.getRightSymbols());
            }
            public GenericRule(GeneratorSymbol left, GeneratorSymbol rightSymbol) : base(left) {
                mRightSymbols = new List<GeneratorSymbol>();
                mRightSymbols.Add(rightSymbol);
            }
            public GenericRule(GeneratorSymbol left, List<GeneratorSymbol> rightSymbols) : base(left)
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
                for(int i = 0; i < mRightSymbols.Count; ++i)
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
                for (int i = 0; i < mRightSymbols.Count; i++)
                {
                    rule += mRightSymbols[i];
                }
                return rule;
            }
        }
        /// <summary>
        /// Plain container for the grammar being built or parsed; rules refer to the same symbol
        /// objects held in the symbol lists.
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
        /// <summary>
        /// Target number of productions per category and target sizes of the nonterminal and
        /// terminal alphabets; generation counts down from these.
        /// </summary>
        private int mBranchProds, mParenthesisWithNTSymbolProds, mParenthesisWithoutProds, mIterativeProds, mNTermSymbols, mTSymbols;
        private string mLangName;
        public GeneratorCFG mCFG;
        /// <summary>
        /// Allowed right-side shapes for each category, filled in by initiateTemporaryVariables.
        /// </summary>
        public List<List<SymbolType>> parenthesisWithSchemas = new List<List<SymbolType>>();
        public List<List<SymbolType>> parenthesisWithoutSchemas = new List<List<SymbolType>>();
        public List<List<SymbolType>> branchSchemas = new List<List<SymbolType>>();
        public List<List<SymbolType>> iterativeSchemas = new List<List<SymbolType>>();

        public const double GEN_COEF = 1;
        /// <summary>
        /// These IDs follow the bracket order used in the complexity constructor's switch: 0
        /// branch, 1 parenthesis with nonterminal, 2 parenthesis without, 3 iterative.
        /// </summary>
        public const int BRANCH_ID = 0;
        public const int PARENTHESIS_WITH_ID = 1;
        public const int PARENTHESIS_WITHOUT_ID = 2;
        public const int ITERATIVE_ID = 3;

        /// <summary>
        /// Next letter to hand out; createNewTerminal and createNewNonTerminal advance them, so
        /// names run a, b, c… and A, B, C….
        /// </summary>
        char lastTerminalSymbol = 'a';
        char lastNonTerminalSymbol = 'A';
        int branchProdsLeft, parenthesisProdsWithNTSymbolLeft, parenthesisWithoutProdsLeft, iterativeProdsLeft;
        /// <summary>
        /// Most recently created nonterminal. createRule chains it into the next rule whose left
        /// side is new, and polishGrammar turns it into the start symbol.
        /// </summary>
        GeneratorSymbol lastlyAdded;
        /// <summary>
        /// Nonterminals that already have a rule but do not yet appear on any right side.
        /// </summary>
        List<GeneratorSymbol> hangingSymbols;
        /// <summary>
        /// Rules per category, used only to reject a duplicate within the same category.
        /// </summary>
        List<GeneratorRule> iterativeRules, parenthesisWithRules, parenthesisWithoutRules, branchRules;
        RedevLanguageSaveManager mLanguageSaveManager;

        private int step = 0;

        public RedevLanguageGrammarGenerator(int gci, string langName)
        {
            mCFG = new GeneratorCFG();
            mLanguageSaveManager = new RedevLanguageSaveManager(this);

            int w = 0, x = 0, y = 1, z = 0, tSymbols, rndSentenceLength, minTSymbols, maxTSymbols, maxNTSymbols, nTsNumber;
            // Hands out gci - 1 productions one at a time. y starts at 1, so parenthesis-without
            // always ends with at least one production and the total is gci.
            for (int i = 0; i < gci - 1; ++i)
            {
                List<Tuple<double, double>> brackets = new List<Tuple<double, double>>();
                // Each category gets a bracket of width gci minus how often it was already chosen,
                // so frequent picks get less likely. For gci = 3 on the first pass the widths are
                // 3, 3, 2, 3, giving brackets [0,3), [3,6), [6,8), [8,11).
                Tuple<double, double> pws = new Tuple<double, double>(0, gci - w * GEN_COEF);
                Tuple<double, double> pwio = new Tuple<double, double>(pws.Item2, pws.Item2 + gci - x * GEN_COEF);
                Tuple<double, double> pwho = new Tuple<double, double>(pwio.Item2, pwio.Item2 + gci - y * GEN_COEF);
                Tuple<double, double> iter = new Tuple<double, double>(pwho.Item2, pwho.Item2 + gci - z * GEN_COEF);
                brackets.Add(pws);
                brackets.Add(pwio);
                brackets.Add(pwho);
                brackets.Add(iter);
                // The number drawn against the total width selects the bracket that contains it;
                // its index picks the category to increment.
                double drawnNumber = Utils.randomDouble(iter.Item2);
                switch (brackets.Where(bracket => bracket.Item1 <= drawnNumber && drawnNumber < bracket.Item2).Select(bracket => brackets.IndexOf(bracket)).First())
                {
                    case 0: w++; break; // branch prod
                    case 1: x++; break; // parenthesis with non-terminal symbol
                    case 2: y++; break; // parenthesis without non-terminal symbol
                    case 3: z++; break; // iterative prod
                }
            }


            // Lower bound on terminals. Example w=1, x=1, y=2, z=0: ceil(sqrt(2 / (1+0+2+1))) =
            // ceil(0.707) = 1.
            minTSymbols = (int)Math.Ceiling(Math.Sqrt(y / (double)(x + z + 2 * w + 1)));
            // Upper bound on terminals; in the same example 2·1 + 2·2 = 6.
            maxTSymbols = 2 * x + 2 * y;
            // Terminal count is the minimum plus a random offset bounded by max - min + 1.
            tSymbols = minTSymbols + Utils.randomInteger(maxTSymbols - minTSymbols + 1);

            // Used as the lower bound for the nonterminal count. With w=1, x=1, y=2, z=0 and 2
            // terminals: 2/4 + sqrt(1/4) + 0 + 1 = 2.0, so 2.
            rndSentenceLength = (int)Math.Ceiling((y / Math.Pow(tSymbols, 2)) + Math.Sqrt(x / Math.Pow(tSymbols, 2)) + Math.Sqrt(z / (2.0 * tSymbols)) + Math.Pow(w, 1.0 / 3));

            maxNTSymbols = 0;
            // With w=1 and y=2, 1 < 1 fails, so the bound is 2+1+0+1 = 4.
            if (w < y - 1)
            {
                maxNTSymbols = x + z + 2 * w + 1;
            }
            else
            {
                maxNTSymbols = y + x + z + w;
            }

            // Nonterminal count is the sentence-length bound plus a random offset bounded by max -
            // lower + 1.
            nTsNumber = rndSentenceLength + Utils.randomInteger(maxNTSymbols - rndSentenceLength + 1);

            mBranchProds = w;
            mParenthesisWithNTSymbolProds = x;
            mParenthesisWithoutProds = y;
            mIterativeProds = z;
            mNTermSymbols = nTsNumber;
            mTSymbols = tSymbols;
            mLangName = langName;
        }

        /// <summary>
        /// Leaves mCFG and the save manager unset; generateLanguage creates both before use.
        /// </summary>
        public RedevLanguageGrammarGenerator(int branchProds, int parenthesisWithNTSymbolProds, int parenthesisWithoutProds, int iterativeProds, int nTermSymbols, int tSymbols, string langName) {
            mBranchProds                = branchProds;
            mParenthesisWithNTSymbolProds = parenthesisWithNTSymbolProds;
            mParenthesisWithoutProds    = parenthesisWithoutProds;
            mIterativeProds             = iterativeProds;
            mNTermSymbols               = nTermSymbols;
            mTSymbols                   = tSymbols;
            mLangName                   = langName;
        }

        /// <summary>
        /// Checks each of the per-category terms behind the sentence-length bound on its own
        /// against the nonterminal count. The float copies make the divisions fractional. Example:
        /// 5 terminal-only productions and 2 terminals give ceil(5/4) = 2, which must not exceed
        /// mNTermSymbols.
        /// </summary>
        public bool areParamsOk()
        {
            float bp = mBranchProds;
            float pws = mParenthesisWithNTSymbolProds;
            float pwo = mParenthesisWithoutProds;
            float iter = mIterativeProds;
            float tsn = mTSymbols;

            // The second test also bounds that term by x + z + 2w + 1, the same bound the
            // complexity constructor uses.
            if (!(Math.Ceiling(pwo / Math.Pow(tsn, 2)) <= mNTermSymbols)) return false;
            else if (!(Math.Ceiling(pwo / Math.Pow(tsn, 2)) <= mParenthesisWithNTSymbolProds + mIterativeProds + 2 * mBranchProds + 1)) return false;
            else if (!(Math.Ceiling(Math.Sqrt(pws / Math.Pow(tsn, 2))) <= mNTermSymbols)) return false;
            else if (!(Math.Ceiling(Math.Sqrt(iter / (2f * tsn))) <= mNTermSymbols)) return false;
            else if (!(Math.Ceiling(Math.Pow(bp, 1.0 / 3)) <= mNTermSymbols)) return false;
            return true;
        }

        public void saveGenGrammar()
        {
            mLanguageSaveManager.saveCFGFile(mLangName, "grammar.txt");
        }

        private void saveStep()
        {
        }

        public void generateLanguage()
        {
            // Resets everything first, so the same generator can produce a fresh grammar on each
            // call.
            initiateTemporaryVariables();
            // Terminal-only rules come first, so terminals and nonterminals exist to be pooled
            // before any rule needs a nonterminal on its right side.
            addAllWithoutParenthesis();
            while(anyOthersLeft())
            {
                addRandomNonTerminalRule();
                saveStep();
            }

            // Must run after every rule exists, because it renames whichever nonterminal was
            // created last.
            polishGrammar();
            saveGenGrammar();
        }

        /// <summary>
        /// Also replaces mCFG and the save manager, so state from an earlier run is dropped.
        /// </summary>
        private void initiateTemporaryVariables()
        {
            mCFG = new GeneratorCFG();
            mLanguageSaveManager = new RedevLanguageSaveManager(this);

            hangingSymbols = new List<GeneratorSymbol>();
            iterativeRules = new List<GeneratorRule>();
            parenthesisWithRules = new List<GeneratorRule>();
            parenthesisWithoutRules = new List<GeneratorRule>();
            branchRules = new List<GeneratorRule>();
            iterativeSchemas.Clear();
            parenthesisWithoutSchemas.Clear();
            parenthesisWithSchemas.Clear();
            branchSchemas.Clear();

            // Iterative rules may put the terminal on either side: aA or Aa.
            List<SymbolType> iter1 = new List<SymbolType>() { SymbolType.stTerminal, SymbolType.stNonterminal };
            List<SymbolType> iter2 = new List<SymbolType>() { SymbolType.stNonterminal , SymbolType.stTerminal};
            iterativeSchemas.Add(iter1);
            iterativeSchemas.Add(iter2);


            // Parenthesis-without rules have two terminals, e.g. A → ab. Parenthesis-with rules
            // wrap one nonterminal, e.g. A → aBb. Branch rules have two nonterminals.
            List<SymbolType> pwo = new List<SymbolType>() { SymbolType.stTerminal, SymbolType.stTerminal };
            parenthesisWithoutSchemas.Add(pwo);

            List<SymbolType> pws = new List<SymbolType>() { SymbolType.stTerminal, SymbolType.stNonterminal, SymbolType.stTerminal };
            parenthesisWithSchemas.Add(pws);

            List<SymbolType> bran = new List<SymbolType>() { SymbolType.stNonterminal, SymbolType.stNonterminal };
            branchSchemas.Add(bran);

            lastTerminalSymbol = 'a';
            lastNonTerminalSymbol = 'A';

            // Counters start at the targets and are decremented as each rule is added.
            branchProdsLeft = mBranchProds;
            parenthesisProdsWithNTSymbolLeft = mParenthesisWithNTSymbolProds;
            parenthesisWithoutProdsLeft = mParenthesisWithoutProds;
            iterativeProdsLeft = mIterativeProds;
        }

        private void addAllWithoutParenthesis()
        {
            while(parenthesisWithoutProdsLeft > 0)
            {
                addWithoutParenthesis();
                saveStep();
            }
        }

        private bool anyOthersLeft()
        {
            // Terminal-only productions are excluded; addAllWithoutParenthesis has already used
            // them all up.
            return branchProdsLeft + parenthesisProdsWithNTSymbolLeft + iterativeProdsLeft > 0;
        }

        /// <summary>
        /// Draws one of three categories until it lands on one with budget left. The caller checks
        /// anyOthersLeft first, so at least one case can be taken.
        /// </summary>
        private void addRandomNonTerminalRule()
        {
            while (true)
            {
                switch (Utils.randomInteger(3))
                {
                    case 0:
                        if (parenthesisProdsWithNTSymbolLeft > 0)
                        {
                            addWithParenthesis();
                            return;                            
                        }
                        break;
                    case 1:
                        if (branchProdsLeft > 0)
                        {
                            addBranch();
                            return;
                        }
                        break;
                    case 2:                        
                        if (iterativeProdsLeft > 0)
                        {
                            addIterative();
                            return;                            
                        }
                        break;
                }
            }
        }

        private void polishGrammar()
        {
            // Changes the symbol object in place, so every rule that refers to it now shows the
            // start symbol. lastlyAdded must be set, meaning at least one nonterminal was created.
            lastlyAdded.Type = SymbolType.stStart;
            lastlyAdded.Value = Consts.START_SYMBOL;
            mCFG.startSymbol = lastlyAdded;
        }

        private void addWithoutParenthesis()
        {
            // Passing true exempts terminal-only rules from the hanging-symbol restriction on new
            // nonterminals.
            GeneratorRule created = createRule(() => parenthesisWithoutRules, parenthesisWithoutSchemas, true);
            parenthesisWithoutRules.Add(created);
            // The left side of a terminal-only rule is not yet referenced anywhere, so it joins
            // the hanging list unless it is already there.
            if (!hangingSymbols.Contains(created.getLeftSymbol()))
            {
                hangingSymbols.Add(created.getLeftSymbol());
            }
            parenthesisWithoutProdsLeft--;
        }

        private void addWithParenthesis()
        {
            // Each counter is decremented only after createRule returns, so
            // forcedToAttachHangingSymbol still counts this rule's slots while it is being filled.
            parenthesisWithRules.Add(createRule(() => parenthesisWithRules, parenthesisWithSchemas, false));
            parenthesisProdsWithNTSymbolLeft--;
        }

        private void addBranch()
        {
            branchRules.Add(createRule(() => branchRules, branchSchemas, false));
            branchProdsLeft--;
        }

        private void addIterative()
        {
            iterativeRules.Add(createRule(() => iterativeRules, iterativeSchemas, false));
            iterativeProdsLeft--;
        }

        /// <summary>
        /// getMatchingRules is called once at the start, and its list is used only to reject a
        /// duplicate of an existing rule in the same category.
        /// </summary>
        private GeneratorRule createRule(Func<List<GeneratorRule>> getMatchingRules, List<List<SymbolType>> ruleSchemas, bool terminalRule)
        {
            List<GeneratorRule> existingRules = getMatchingRules();
            // When every right-side combination of the current symbols is already used, the new
            // rule must introduce a symbol. Example: 2 terminals and 3 nonterminals give 2·3 + 3·2
            // = 12 iterative combinations, so the 13th iterative rule needs a new symbol.
            int variantsCount = getPossibleVariantsCount(ruleSchemas);
            bool needsNewSymbol = variantsCount == existingRules.Count;
            bool allowedToCreateNT = !notAllowedToCreateNT(terminalRule);
            bool allowedToCreateT = !notAllowedToCreateT();

            GeneratorRule result;

            do
            {
                List<List<SymbolType>> filteredVariants = new List<List<SymbolType>>();
                // If a new symbol is needed but only a terminal can be created, only schemas with
                // a terminal slot can hold it.
                if (needsNewSymbol && !allowedToCreateNT && allowedToCreateT)
                {
                    filteredVariants = ruleSchemas.Where(variant => variant.Contains(SymbolType.stTerminal)).ToList();
                }
                else filteredVariants.AddRange(ruleSchemas);

                List<SymbolType> variant = Utils.getRandomListElement(filteredVariants);
                // Budget of new symbols: one for the left nonterminal plus one per terminal slot.
                // Example: schema T N T with both kinds allowed gives 1 + 2 = 3.
                int newSymbolsAllowed = (allowedToCreateNT ? 1 : 0)
                                       + (allowedToCreateT ? variant.Where(symbol => symbol == SymbolType.stTerminal).Count() : 0);

                GeneratorSymbol left;
                GeneratorSymbol hanging = null;
                bool usedHanging = false;
                List<GeneratorSymbol> symbols = new List<GeneratorSymbol>();

                int usedNTs = 0;

                bool attahedHangingToLeft = false;
                // Here a new symbol is needed and the left side is the only place for it: no
                // terminal can be created, or the schema has no terminal slot. The previous
                // lastlyAdded must be read before createNewNonTerminal overwrites it.
                if (needsNewSymbol && allowedToCreateNT && (!allowedToCreateT || newSymbolsAllowed == 1))
                {
                    hanging = lastlyAdded;
                    left = createNewNonTerminal();
                    attahedHangingToLeft = true;
                    usedHanging = true;
                    newSymbolsAllowed -= 1;
                    needsNewSymbol = false;
                }

                else if (allowedToCreateNT)
                {
                    hanging = lastlyAdded;
                    var nt = getNonTerminal();
                    left = nt.Item1;
                    if (nt.Item2)
                    {
                        attahedHangingToLeft = true;
                        usedHanging = true;
                        needsNewSymbol = false;
                        newSymbolsAllowed -= 1;
                    }
                    else hanging = null;
                }
                else left = poolNonternimal();

                for (int i = 0; i < variant.Count; ++i)
                {
                    if (variant[i] == SymbolType.stNonterminal || variant[i] == SymbolType.stStart)
                    {
                        // The chained symbol fills the first nonterminal slot and is no longer
                        // hanging. In a schema with no nonterminal slot it stays in the hanging
                        // list.
                        if (usedHanging)
                        {
                            symbols.Add(hanging);
                            hangingSymbols.Remove(hanging);
                            hanging = null;
                            usedHanging = false;
                        }
                        else if (forcedToAttachHangingSymbol(usedNTs))
                        { 
                            symbols.Add(poolHangingSymbol());
                        }
                        else if (attahedHangingToLeft)
                        {
                            symbols.Add(poolNonternimalBut(left));
                        }
                        else
                        {
                            symbols.Add(poolNonternimal());
                        }
                        usedNTs++;
                    }
                    else
                    {
                        // A terminal is reused when creation is barred or the new-symbol budget is
                        // spent.
                        if (!allowedToCreateT || newSymbolsAllowed == 0)
                        {
                            symbols.Add(poolTernimal());
                        }
                        else if (needsNewSymbol && newSymbolsAllowed == 1)
                        {
                            symbols.Add(createNewTerminal());
                            newSymbolsAllowed -= 1;
                            allowedToCreateT = !notAllowedToCreateT();
                            needsNewSymbol = false;
                        }
                        else if (newSymbolsAllowed > 0)
                        {
                            // Item2 tells whether getTerminal created a new symbol; only then is
                            // budget spent and the limit re-checked.
                            var newOrPooled = getTerminal();
                            symbols.Add(newOrPooled.Item1);
                            if (newOrPooled.Item2)
                            {
                                newSymbolsAllowed -= 1;
                                needsNewSymbol = false;
                                allowedToCreateT = !notAllowedToCreateT();
                            }
                        }
                    }
                }

                // A repeated rule triggers another attempt. Symbols created during a rejected
                // attempt stay in mCFG, so a later attempt may pool them.
                result = new GenericRule(left, symbols);
            } while (existingRules.Any(rule => rule.Equals(result)));
            
            // Only the accepted rule is added to the grammar; the caller adds it to its category
            // list.
            mCFG.rules.Add(result);
            return result;
            
        }

        private int getPossibleVariantsCount(List<List<SymbolType>> ruleSchemas)
        {
            int count = 0;
            foreach (List<SymbolType> variant in ruleSchemas)
            {
                int amount = 1;
                foreach (SymbolType symbol in variant)
                {
                    // Each slot multiplies by the number of symbols of its kind. The left side is
                    // not counted, so this measures distinct right sides.
                    amount *= symbol == SymbolType.stTerminal ? mCFG.terminalSymbols.Count : mCFG.nonTerminalSymbols.Count;
                }
                count += amount;
            }
            return count;
        }

        /// <summary>
        /// Nonterminals are not created once all mNTermSymbols exist, or when every remaining slot is
        /// needed for hanging symbols. Terminal-only rules have no such slots, so only the first
        /// condition applies to them.
        /// </summary>
        private bool notAllowedToCreateNT(bool terminalRule)
        {
            // forcedToAttachHangingSymbol(0) tests with none of this rule's slots filled yet.
            return mCFG.nonTerminalSymbols.Count == mNTermSymbols
                || forcedToAttachHangingSymbol(0) && !terminalRule;
        }

        private bool forcedToAttachHangingSymbol(int usedNTs)
        {
            // Open nonterminal slots are two per branch rule and one per iterative or
            // parenthesis-with rule, less those already filled in the current rule. Example: 2
            // hanging symbols and one branch left gives 2 ≥ 2, so the first slot is forced; after
            // that 1 ≥ 1, so the second is forced too.
            return hangingSymbols.Count >= 2 * branchProdsLeft + iterativeProdsLeft
                                                + parenthesisProdsWithNTSymbolLeft - usedNTs;
        }

        private bool notAllowedToCreateT()
        {
            return mCFG.terminalSymbols.Count == mTSymbols;
        }

        /// <summary>
        /// Adds the symbol to the grammar straight away, even if the rule being built is later
        /// rejected.
        /// </summary>
        private GeneratorSymbol createNewTerminal()
        {
            GeneratorSymbol result = new GeneratorSymbol(lastTerminalSymbol, SymbolType.stTerminal);
            mCFG.terminalSymbols.Add(result);
            lastTerminalSymbol++;
            return result;
        }

        private GeneratorSymbol createNewNonTerminal()
        {
            GeneratorSymbol result = new GeneratorSymbol(lastNonTerminalSymbol, SymbolType.stNonterminal);
            // Updating lastlyAdded here makes each new nonterminal the one chained into the next
            // new left side and, at the end, the start symbol.
            lastlyAdded = result;
            mCFG.nonTerminalSymbols.Add(result);
            lastNonTerminalSymbol++;
            return result;
        }

        /// <summary>
        /// Draws again until the pick differs from the given symbol by Equals.
        /// </summary>
        private GeneratorSymbol poolNonternimalBut(GeneratorSymbol symbol)
        {
            GeneratorSymbol result = null;
            do
            {
                result = poolNonternimal();
            } while (symbol.Equals(result));

            return result;

        }

        private GeneratorSymbol poolNonternimal()
        {
            GeneratorSymbol result = Utils.getRandomListElement(mCFG.nonTerminalSymbols);
            // A nonterminal chosen here is treated as referenced, even when it is used as a left
            // side.
            if (hangingSymbols.Contains(result))
            {
                hangingSymbols.Remove(result);
            }
            return result;
        }
        private GeneratorSymbol poolTernimal()
        {
            return Utils.getRandomListElement(mCFG.terminalSymbols);
        }

        private GeneratorSymbol poolHangingSymbol()
        {
            GeneratorSymbol result = Utils.getRandomListElement(hangingSymbols);
            hangingSymbols.Remove(result);
            return result;
        }

        private Tuple<GeneratorSymbol, bool> getTerminal()
        {
            // With NEW_COEF = 1, max is always 1, so the test reduces to randomDouble(mTSymbols) +
            // 1 < existing count. With 0 or 1 terminals the left side cannot be lower, so a new
            // one is always created; with 3 of 5, any draw below 2 pools instead.
            double max = (mCFG.terminalSymbols.Count + ((mTSymbols - mCFG.terminalSymbols.Count) * NEW_COEF)) / mTSymbols;
            if (Utils.randomDouble(mTSymbols) + NEW_COEF < mCFG.terminalSymbols.Count / max)
            {
                return new Tuple<GeneratorSymbol, bool>(poolTernimal(), false);
            }
            return new Tuple<GeneratorSymbol, bool>(createNewTerminal(), true);
        }
        private Tuple<GeneratorSymbol, bool> getNonTerminal()
        {
            // Same rule as getTerminal for nonterminals: with 3 of 5 existing, a draw below 2
            // reuses one, otherwise a new nonterminal is created and becomes lastlyAdded.
            double max = (mCFG.nonTerminalSymbols.Count + ((mNTermSymbols - mCFG.nonTerminalSymbols.Count) * NEW_COEF)) / mNTermSymbols;
            if (Utils.randomDouble(mNTermSymbols) + NEW_COEF < mCFG.nonTerminalSymbols.Count / max)
            {
                return new Tuple<GeneratorSymbol, bool>(poolNonternimal(), false);
            }
            return new Tuple<GeneratorSymbol, bool>(createNewNonTerminal(), true);
        }

        /// <summary>
        /// Format: rules are separated by '#', and the left side is separated from the right by
        /// '*', for example "$*aA#A*b". White space around an entry is ignored. Entries whose left
        /// side is not exactly one '$' or uppercase letter, or that do not split into two parts,
        /// are skipped. '$' is the start symbol, lowercase letters are terminals and uppercase
        /// letters are nonterminals.
        /// </summary>
        public static GeneratorCFG parseStringToCfg(string stringyCfg)
        {
            GeneratorCFG result = new GeneratorCFG();
            // Splits into rule entries. An entry without a '*' separator, or with more than two
            // parts, fails the length check below and is dropped.
            string[] rulesWithPiped = stringyCfg.Split('#');
            List<char> leftSymbols = new List<char>();
            List<string> rightSides = new List<string>();
            foreach(string rule in rulesWithPiped)
            {
                string[] leftAndRight = rule.Trim().Split(new string[] { "*" }, StringSplitOptions.RemoveEmptyEntries);
                if (leftAndRight.Length != 2) continue;
                // The left side must be a single character, either the start symbol or an
                // uppercase letter.
                if (leftAndRight[0].Length != 1 || !(leftAndRight[0][0] == Consts.START_SYMBOL || char.IsUpper(leftAndRight[0][0]))) continue;
                leftSymbols.Add(leftAndRight[0][0]);
                rightSides.Add(leftAndRight[1]);
            }
          
            HashSet<char> terminalSymbols = new HashSet<char>();
            HashSet<char> nonTerminalSymbols = new HashSet<char>();
            
            char? start = null;
            // Sorts every character of each rule by kind. A repeated character is kept once
            // because the sets ignore duplicates.
            for (int i = 0; i < leftSymbols.Count; ++i)
            {
                List<char> allSymbols = new List<char>();
                allSymbols.Add(leftSymbols[i]);
                allSymbols.AddRange(rightSides[i]);
                foreach (char symbol in allSymbols)
                {
                    if (symbol.Equals(Consts.START_SYMBOL)) start = symbol;
                    else if (char.IsLower(symbol)) terminalSymbols.Add(symbol);
                    else if (char.IsUpper(symbol)) nonTerminalSymbols.Add(symbol);
                }
            }

            List<char> terminalChars = new List<char>();
            List<char> nonTerminalChars = new List<char>();
            List<GeneratorSymbol> terminalSymbol = new List<GeneratorSymbol>();
            List<GeneratorSymbol> nonTerminalSymbol = new List<GeneratorSymbol>();
            GeneratorSymbol startS = null;
            // Symbol order follows the sets' enumeration order, not the order in the text.
            terminalChars.AddRange(terminalSymbols);
            nonTerminalChars.AddRange(nonTerminalSymbols);
            for (int i = 0; i < terminalChars.Count; ++i)
            {               
                terminalSymbol.Add(new GeneratorSymbol(terminalChars[i], SymbolType.stTerminal));
            }
            for (int i = 0; i < nonTerminalChars.Count; ++i)
            {              
                nonTerminalSymbol.Add(new GeneratorSymbol(nonTerminalChars[i], SymbolType.stNonterminal));
            }
            // The start symbol is appended to the nonterminal lists so IndexOf also finds it on a
            // right side.
            if (start.HasValue)
            {
                startS = new GeneratorSymbol(start.Value, SymbolType.stStart);
                nonTerminalChars.Add(start.Value);
                nonTerminalSymbol.Add(startS);
            }


            List<GeneratorRule> rules = new List<GeneratorRule>();
            for (int i = 0; i < leftSymbols.Count; ++i)
            {
                GeneratorSymbol left;
                List<GeneratorSymbol> right = new List<GeneratorSymbol>();
                // With no start symbol in the text, start is null and this comparison is false for
                // every left side.
                if (leftSymbols[i].Equals(start)) left = startS;
                else left = nonTerminalSymbol[nonTerminalChars.IndexOf(leftSymbols[i])];
                for(int j = 0; j < rightSides[i].Length; ++j)
                {
                    // Every occurrence of a character maps to the same symbol object. A character
                    // that is not the start symbol or a letter is in neither list, so IndexOf
                    // returns -1 and the indexer throws.
                    int fromNTs = nonTerminalChars.IndexOf(rightSides[i][j]);
                    if (fromNTs != -1) right.Add(nonTerminalSymbol[fromNTs]);
                    else right.Add(terminalSymbol[terminalChars.IndexOf(rightSides[i][j])]);
                }
                rules.Add(new GenericRule(left, right));
            }

            result.nonTerminalSymbols = nonTerminalSymbol;
            result.terminalSymbols = terminalSymbol;
            result.startSymbol = startS;
            result.rules = rules;

            return result;
        }
    }
}
