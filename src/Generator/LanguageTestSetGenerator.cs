/*
 * Builds a set of positive test words for a context-free grammar. Each nonterminal first gets one
 * word it derives, and every rule is then turned into linear rules that keep at most one
 * nonterminal, with the others replaced by those words. The linear rules form a graph from each
 * left symbol to its kept nonterminal, or to the '#' end vertex. generateWordsFromGraph then takes
 * every chain of one to three distinct linear rules and links it to the start symbol and to '#'
 * along shortest paths. Each linked chain is expanded back into a word, and the distinct words are
 * returned as positive examples; random choices make results differ between calls.
 */
using GCS.GCSBase.Helpers;
using GCS.InputData;
using static GCS.Generator.RedevLanguageGrammarGenerator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GCS.Generator
{
    /// <summary>
    /// Holds one grammar and the minimal flag; generateTestSet rebuilds the working fields
    /// linearCFG and producedWords on every call, overwriting those of the previous call.
    /// </summary>
    public class LanguageTestSetGenerator
    {
        /// <summary>
        /// Linear rule made by generateLinearRulesForRule: a left symbol plus a right side of its
        /// own, which the generator edits in place through getRightSymbols while substituting
        /// words.
        /// </summary>
        public class TestSetRule : GeneratorRule
        {
            private List<GeneratorSymbol> mRightSymbols;

            /// <summary>
            /// Copies rightSymbols into a new list, so later in-place edits leave the source rule's
            /// right side unchanged; makeCopy relies on the same copy.
            /// </summary>
            public TestSetRule(GeneratorSymbol leftSymbol, List<GeneratorSymbol> rightSymbols) : base(leftSymbol)
            {
                mRightSymbols = new List<GeneratorSymbol>();
                mRightSymbols.AddRange(rightSymbols);
            }

            public override List<GeneratorSymbol> getRightSymbols()
            {
                return mRightSymbols;
            }

            /// <summary>
            /// Never replaces anything and always reports false, so substitution on these rules is
            /// done only by editing the list returned by getRightSymbols.
            /// </summary>
            public override bool replaceSymbol(GeneratorSymbol toReplace, GeneratorSymbol replaceWith)
            {
                return false;
            }

            public override GeneratorRule makeCopy()
            {
                return new TestSetRule(mLeft, mRightSymbols);
            }

            /// <summary>
            /// Joins the left symbol, an arrow and each right symbol's string form with no
            /// separators, e.g. S → aAb.
            /// </summary>
            public override string printRule()
            {
                string stringToReturn = mLeft + " → ";
                for (int i = 0; i < mRightSymbols.Count; i++)
                {
                    stringToReturn += mRightSymbols[i];
                }
                return stringToReturn;
            }
        }

        /// <summary>
        /// Directed graph with one vertex per nonterminal plus '#', and one edge per linear rule,
        /// from its left symbol to its right vertex.
        /// </summary>
        private class GrammarGraph
        {
            private Dictionary<GeneratorSymbol, List<GeneratorSymbol>> vertices = new Dictionary<GeneratorSymbol, List<GeneratorSymbol>>();

            /// <summary>
            /// Replaces any earlier edge list for the same symbol; every neighbour must also be
            /// added as a vertex, because shortest_path looks up distances by it.
            /// </summary>
            public void add_vertex(GeneratorSymbol name, List<GeneratorSymbol> edges)
            {
                vertices[name] = edges;
            }
            /// <summary>
            /// Dijkstra's algorithm with every edge weighted 1, re-sorting the open list each
            /// round. Returns the vertices from finish back towards start, with start excluded: for
            /// edges S→A→B, shortest_path(S, B) gives [B, A]. Returns null when finish cannot be
            /// reached, and an empty list when start equals finish.
            /// </summary>
            public List<GeneratorSymbol> shortest_path(GeneratorSymbol start, GeneratorSymbol finish)
            {
                var previous = new Dictionary<GeneratorSymbol, GeneratorSymbol>();
                var distances = new Dictionary<GeneratorSymbol, int>();
                var nodes = new List<GeneratorSymbol>();

                List<GeneratorSymbol> path = null;

                foreach (var vertex in vertices)
                {
                    if (vertex.Key == start)
                    {
                        distances[vertex.Key] = 0;
                    }
                    else
                    {
                        distances[vertex.Key] = int.MaxValue;
                    }

                    nodes.Add(vertex.Key);
                }

                while (nodes.Count != 0)
                {
                    // The subtraction cannot overflow, because every distance is either a small
                    // non-negative count or int.MaxValue, and the difference of two non-negative
                    // ints stays in range.
                    nodes.Sort((x, y) => distances[x] - distances[y]);

                    var smallest = nodes[0];
                    nodes.Remove(smallest);

                    if (smallest == finish)
                    {
                        path = new List<GeneratorSymbol>();
                        while (previous.ContainsKey(smallest))
                        {
                            path.Add(smallest);
                            smallest = previous[smallest];
                        }

                        break;
                    }

                    // Every vertex still open is unreachable; stopping here also keeps
                    // distances[smallest] + 1 below from overflowing int.MaxValue.
                    if (distances[smallest] == int.MaxValue)
                    {
                        break;
                    }

                    foreach (var neighbor in vertices[smallest])
                    {
                        var alt = distances[smallest] + 1;
                        if (alt < distances[neighbor])
                        {
                            distances[neighbor] = alt;
                            previous[neighbor] = smallest;
                        }
                    }
                }

                return path;
            }
        }
        

        /// <summary>
        /// Number of words getProducedWordForSymbol tries to collect, and then keeps, before
        /// picking one in non-minimal mode.
        /// </summary>
        public const int MIN_WORDS_FOUND = 4;
        public const int MINIMAL_WORD = -1;
        /// <summary>
        /// Highest derivation depth tried while looking for MIN_WORDS_FOUND words.
        /// </summary>
        public const int MAX_STEPS = 100;
        
        /// <summary>
        /// Vertex meaning "no nonterminal left": the right vertex of every linear rule whose right
        /// side has only terminals.
        /// </summary>
        private GeneratorSymbol endingSymbol;
        private GeneratorCFG mCFG;
        /// <summary>
        /// Linear rules from createCFGRules, each with at most one nonterminal on its right;
        /// rebuilt on each generateTestSet call.
        /// </summary>
        private List<GeneratorRule> linearCFG;
        /// <summary>
        /// One chosen word per nonterminal, filled by fillSymbolProducedWords and used in place of
        /// every nonterminal that a linear rule does not keep.
        /// </summary>
        private Dictionary<Symbol, List<GeneratorSymbol>> producedWords;
        private bool mMinimal;

        public LanguageTestSetGenerator(GeneratorCFG cfg, bool minimal)
        {
            mCFG = cfg;
            mMinimal = minimal;
            endingSymbol = new GeneratorSymbol('#', SymbolType.stNonterminal);
        }

        /// <summary>
        /// The three steps must run in this order: the linear rules need producedWords, and the
        /// graph is built from linearCFG.
        /// </summary>
        public GeneratorTestData generateTestSet()
        {
            GeneratorTestData testData = new GeneratorTestData();

            linearCFG = new List<GeneratorRule>();
            producedWords = new Dictionary<Symbol, List<GeneratorSymbol>>();

            fillSymbolProducedWords();
            createCFGRules();
            testData.getTestData().AddRange(getWordsForTestSet());
            testData.MSetType = mMinimal ? GeneratorTestData.SetType.POSITIVE_MINIMAL : GeneratorTestData.SetType.POSITIVE;

            return testData;
        }

        /// <summary>
        /// Calls getProducedWordForSymbol once per nonterminal, so each nonterminal keeps one fixed
        /// word for the whole set; a repeated symbol in nonTerminalSymbols would make
        /// Dictionary.Add throw.
        /// </summary>
        private void fillSymbolProducedWords()
        {
            foreach (var nonTerminal in mCFG.nonTerminalSymbols)
            {
                producedWords.Add(nonTerminal, getProducedWordForSymbol(nonTerminal, mCFG, mMinimal, MAX_STEPS));
            }
        }

        private void createCFGRules()
        {
            foreach (var rule in mCFG.rules)
            {
                generateLinearRulesForRule(rule);
            }
        }

        /// <summary>
        /// Turns each symbol list into a string through the symbols' ToString, drops repeated
        /// strings through the HashSet, and marks each remaining word as a positive example.
        /// </summary>
        private List<TestExample> getWordsForTestSet()
        {
            HashSet<string> wordsToTest = new HashSet<string>();
            
            var wordList = generateWordsFromGraph();

            foreach (var word in wordList)
            {
                StringBuilder wordToTest = new StringBuilder();
                foreach (GeneratorSymbol symbol in word)
                {
                    wordToTest.Append(symbol.ToString());
                }

                wordsToTest.Add(wordToTest.ToString());
            }

            List<TestExample> output = new List<TestExample>();
            foreach (string word in wordsToTest) output.Add(new TestExample(word, true));
            return output;
        }

        /// <summary>
        /// For a rule with n nonterminals on the right, adds n + 1 linear rules. Index -1 replaces
        /// every nonterminal with its produced word, and each other index keeps that one
        /// nonterminal and replaces the rest. Example: X → aAbB with words A ↦ x and B ↦ y gives X
        /// → axby, X → aAby and X → axbB.
        /// </summary>
        private void generateLinearRulesForRule(GeneratorRule rule)
        {
            var rightSymbols = rule.getRightSymbols();

            int howManyNonterminalsOnRight = 0;
            for (int i = 0; i < rightSymbols.Count; i++) if (rightSymbols[i].isNonterminal()) howManyNonterminalsOnRight++;
            
            for (int nonterminalWeWantToStop = -1; nonterminalWeWantToStop < howManyNonterminalsOnRight; nonterminalWeWantToStop++)
            {
                TestSetRule newRule = new TestSetRule(rule.getLeftSymbol(), rightSymbols);
                int numberOfNonterminalFound = -1;
                bool stop = false;
                int nonterminalWeWantToStopIndexedFromZero = nonterminalWeWantToStop;
                // Each pass replaces the first nonterminal that is not the kept one, then rescans
                // from the start because the list has changed length. The loop ends when a pass
                // finds nothing to replace.
                do
                {
                    numberOfNonterminalFound = -1;
                    List<GeneratorSymbol> symbolsInNewRule = newRule.getRightSymbols();
                    stop = false;
                    for (int i = 0; i < symbolsInNewRule.Count; i++)
                    {
                        if (symbolsInNewRule[i].isNonterminal())
                        {
                            numberOfNonterminalFound++;
                            if (numberOfNonterminalFound == nonterminalWeWantToStopIndexedFromZero) continue;
                            // An earlier nonterminal is about to be replaced by its word, so the
                            // kept one is counted one place earlier on the next pass. With index
                            // -1 this never happens, and every nonterminal is replaced.
                            if (numberOfNonterminalFound < nonterminalWeWantToStopIndexedFromZero) nonterminalWeWantToStopIndexedFromZero--;
                            GeneratorSymbol symbolToReplace = symbolsInNewRule[i];
                            replaceWithSequence(symbolsInNewRule, i, producedWords[symbolToReplace]);
                            stop = true;
                            break;
                        }
                    }
                } while (stop);
                linearCFG.Add(newRule);
            }
        }

        /// <summary>
        /// Rebuilds the list in place as the items before position, then replaceWith, then the
        /// items after position; e.g. [a, A, b] at 1 with [x, y] becomes [a, x, y, b]. The same
        /// list object is reused, so every holder of it sees the change.
        /// </summary>
        private void replaceWithSequence(List<GeneratorSymbol> toReplace, int position, List<GeneratorSymbol> replaceWith)
        {
            List<GeneratorSymbol> firstPart = toReplace.GetRange(0, position);
            List<GeneratorSymbol> lastPart = toReplace.GetRange(position + 1, toReplace.Count - (position + 1));
            toReplace.Clear();
            toReplace.AddRange(firstPart);
            toReplace.AddRange(replaceWith);
            toReplace.AddRange(lastPart);
        }

        /// <summary>
        /// True when no symbol in the list is a nonterminal; an empty list counts as terminal.
        /// </summary>
        private bool istTerminalString(List<GeneratorSymbol> stringToExamine)
        {
            foreach (GeneratorSymbol symbol in stringToExamine) if (symbol.isNonterminal()) return false;
            return true;
        }

        /// <summary>
        /// Builds the rule graph, computes shortest paths between every pair of vertices, then
        /// lists every ordered choice of one, two or three distinct linear rules. Each choice is
        /// joined into a full derivation: a path from the start symbol to the first rule,
        /// connecting paths between consecutive rules, and a path from the last rule to '#'.
        /// Choices that cannot be joined are dropped, and each full path yields one word.
        /// </summary>
        private List<List<GeneratorSymbol>> generateWordsFromGraph()
        {
            List<List<GeneratorSymbol>> wordsToReturn = new List<List<GeneratorSymbol>>();

            List<GeneratorSymbol> allNonterminals = new List<GeneratorSymbol>();
            Dictionary<GeneratorSymbol, Dictionary<GeneratorSymbol, List<GeneratorSymbol>>> simplePaths = new Dictionary<GeneratorSymbol, Dictionary<GeneratorSymbol, List<GeneratorSymbol>>>();
            allNonterminals.AddRange(mCFG.nonTerminalSymbols);
            allNonterminals.Add(endingSymbol);

            GrammarGraph graph = new GrammarGraph();
            // Adds a vertex for each nonterminal and for '#'; the edge list of '#' stays empty
            // because no linear rule has '#' on its left.
            foreach (GeneratorSymbol symbol in allNonterminals)
            {
                List<GeneratorRule> rulesWithThisLeftSymbol = getRulesWithLeft(linearCFG, symbol);
                List<GeneratorSymbol> verticesFromRight = new List<GeneratorSymbol>();
                foreach (GeneratorRule rule in rulesWithThisLeftSymbol)
                {
                    verticesFromRight.Add(getRightVert(rule));  // pridame symbol po pravej strane do seznamu sousedu toho symbolu
                }
                graph.add_vertex(symbol, verticesFromRight);
            }

            // All-pairs table: simplePaths[from][to] holds shortest_path's reversed vertex list,
            // or null when to cannot be reached from from.
            foreach (GeneratorSymbol symbol in allNonterminals)
            {
                Dictionary<GeneratorSymbol, List<GeneratorSymbol>> allShortestPathesFromThisSymbol = new Dictionary<GeneratorSymbol, List<GeneratorSymbol>>();
                foreach (GeneratorSymbol otherSymbol in allNonterminals)
                {
                    allShortestPathesFromThisSymbol[otherSymbol] = graph.shortest_path(symbol, otherSymbol);
                }
                simplePaths[symbol] = allShortestPathesFromThisSymbol;
            }

            List<List<GeneratorRule>> pathsFromLAtoRA = new List<List<GeneratorRule>>();
            // j and k start at -1, which means "no rule". With j = -1, only k = -1 runs before the
            // break, giving one-rule chains; otherwise k = -1 gives two rules and k ≥ 0 gives
            // three. For n linear rules this makes n + n(n-1) + n(n-1)(n-2) chains, so the work
            // grows cubically.
            for (int i = 0; i < linearCFG.Count; i++)
            {
                for (int j = -1; j < linearCFG.Count; j++)
                {
                    for (int k = -1; k < linearCFG.Count; k++)
                    {
                        GeneratorRule firstRule = i != -1 ? linearCFG[i] : null;
                        GeneratorRule secondRule = j != -1 ? linearCFG[j] : null;
                        GeneratorRule thirdRule = k != -1 ? linearCFG[k] : null;

                        // The rules in a chain must be distinct objects; these checks compare them
                        // by reference.
                        if (firstRule != null && secondRule != null && firstRule == secondRule)
                        {
                            continue;
                        }

                        if (firstRule != null && thirdRule != null && firstRule == thirdRule)
                        {
                            continue;
                        }

                        if (thirdRule != null && secondRule != null && thirdRule == secondRule)
                        {
                            continue;
                        }


                        List<GeneratorRule> possiblePath = new List<GeneratorRule>();
                        possiblePath.Add(firstRule);
                        if (secondRule != null)
                            possiblePath.Add(secondRule);
                        if (thirdRule != null)
                            possiblePath.Add(thirdRule);
                        pathsFromLAtoRA.Add(possiblePath);

                        if (j == -1)
                        {
                            break;
                        }
                    }
                }
            }

            List<List<GeneratorRule>> fullPaths = new List<List<GeneratorRule>>();

            foreach (List<GeneratorRule> path in pathsFromLAtoRA)
            {
                List<GeneratorRule> newPossiblePath = new List<GeneratorRule>();

                // A chain need not begin at the start symbol; a shortest path leads from the start
                // symbol to the first rule's left symbol, or the chain is dropped when no such
                // path exists.
                if (!path[0].getLeftSymbol().Equals(mCFG.startSymbol))
                {
                    List<GeneratorRule> pathToAdd = getPathFromSymbolToSymbol(simplePaths, mCFG.startSymbol, path[0].getLeftSymbol());
                    if (pathToAdd == null)
                    {
                        continue;
                    }
                    newPossiblePath.AddRange(pathToAdd);
                }
                newPossiblePath.Add(path[0]);

                bool pathCouldNotBeCompleted = false;
                // When one rule's right vertex differs from the next rule's left symbol, a
                // connecting path is inserted. A rule that leads to '#' can only come last,
                // because no path leaves '#'.
                for (int i = 0; i < path.Count - 1; i++)
                {
                    if (!getRightVert(path[i]).Equals(path[i + 1].getLeftSymbol()))
                    {
                        List<GeneratorRule> pathToAdd = getPathFromSymbolToSymbol(simplePaths, getRightVert(path[i]), path[i + 1].getLeftSymbol());
                        if (pathToAdd == null)
                        {
                            pathCouldNotBeCompleted = true;
                            break;
                        }
                        newPossiblePath.AddRange(pathToAdd);
                    }
                    newPossiblePath.Add(path[i + 1]);
                }

                if (pathCouldNotBeCompleted) continue;

                // Every full path must end with a rule whose right side has no nonterminal, so the
                // word built from it is terminal.
                if (!getRightVert(path[path.Count - 1]).Equals(endingSymbol))
                {
                    List<GeneratorRule> pathToAdd = getPathFromSymbolToSymbol(simplePaths, getRightVert(path[path.Count - 1]), endingSymbol);
                    if (pathToAdd == null)
                    {
                        continue;
                    }
                    newPossiblePath.AddRange(pathToAdd);
                }

                fullPaths.Add(newPossiblePath);
            }

            foreach (List<GeneratorRule> pathToProduceWord in fullPaths)
            {
                wordsToReturn.Add(getWordFromPath(pathToProduceWord));
            }

            return wordsToReturn;
        }

        /// <summary>
        /// Expands a full path from its end. It starts with the last rule's right side, then for
        /// each earlier rule puts the word built so far in place of that rule's first nonterminal.
        /// Example: [S → aA, A → bB, B → c] gives c, then bc, then abc.
        /// </summary>
        private List<GeneratorSymbol> getWordFromPath(List<GeneratorRule> path)
        {
            List<GeneratorSymbol> produced = new List<GeneratorSymbol>();

            produced.AddRange(path[path.Count - 1].getRightSymbols());

            for (int i = path.Count - 2; i >= 0; i--)
            {
                List<GeneratorSymbol> newProduced = new List<GeneratorSymbol>();
                newProduced.AddRange(path[i].getRightSymbols());
                replaceWithSequence(newProduced, newProduced.IndexOf(getRightVert(path[i])), produced);
                produced = newProduced;
            }
            return produced;
        }

        /// <summary>
        /// Turns a stored vertex path into rules: it reverses the path and puts from in front. For
        /// each consecutive pair of vertices it picks one linear rule at random among those with
        /// that left symbol and right vertex. Returns null when no path was found or when from
        /// equals to.
        /// </summary>
        private List<GeneratorRule> getPathFromSymbolToSymbol(Dictionary<GeneratorSymbol, Dictionary<GeneratorSymbol, List<GeneratorSymbol>>> simplePaths, GeneratorSymbol from, GeneratorSymbol to)
        {
            var path = simplePaths[from][to];

            if (path == null || path.Count == 0)
                return null;

            List<GeneratorSymbol> vertexPath = new List<GeneratorSymbol>();
            vertexPath.Add(from);
            for (int i = path.Count - 1; i >= 0; i--)
            {
                vertexPath.Add(path[i]);
            }


            List<GeneratorRule> rulesInOrder = new List<GeneratorRule>();
            for (int i = 0; i < vertexPath.Count - 1; i++)
            {
                var rulesToInsert = getLinearRulesWithLeftAndRight(vertexPath[i], vertexPath[i + 1]);

                if (rulesToInsert.Count == 0)
                    return null;

                rulesInOrder.Add(rulesToInsert[Utils.randomInteger(rulesToInsert.Count)]);
            }

            return rulesInOrder;
        }

        /// <summary>
        /// Linear rules with the given left symbol whose right vertex, as given by getRightVert, is
        /// right; with right = '#' these are the rules with only terminals on their right.
        /// </summary>
        private List<GeneratorRule> getLinearRulesWithLeftAndRight(GeneratorSymbol left, GeneratorSymbol right)
        {
            List<GeneratorRule> rules = new List<GeneratorRule>();

            foreach (GeneratorRule rule in linearCFG)
            {
                if (rule.getLeftSymbol().Equals(left) && getRightVert(rule).Equals(right))
                    rules.Add(rule);
            }

            return rules;
        }

        /// <summary>
        /// The vertex a rule leads to in the graph: the first nonterminal on its right, or '#' when
        /// there is none. Linear rules have at most one nonterminal, so for them this is the kept
        /// one.
        /// </summary>
        private GeneratorSymbol getRightVert(GeneratorRule rule)
        {
            var symbols = rule.getRightSymbols();

            GeneratorSymbol output = endingSymbol;

            foreach (var symbol in symbols)
            {
                if (symbol.isNonterminal())
                {
                    output = symbol;
                    break;
                }
            }

            return output;
        }

        private GeneratorSymbol getLeftVert(GeneratorRule rule)
        {
            return rule.getLeftSymbol();
        }

        /// <summary>
        /// In minimal mode, picks at random among the words from the unbounded search. Otherwise it
        /// raises the depth bound from 1 to maxSteps until at least MIN_WORDS_FOUND words appear,
        /// keeps the MIN_WORDS_FOUND shortest, and picks one at random. If no bound reaches that
        /// many words, it falls back to the unbounded result.
        /// </summary>
        public static List<GeneratorSymbol> getProducedWordForSymbol(GeneratorSymbol symbol, GeneratorCFG cfg, bool minimal, int maxSteps)
        {
            var wordsForSymbol = getProducedWordsForSymbol(symbol, cfg.rules, -1, null);
            var wordsForSymbolFinal = wordsForSymbol;

            if (!minimal)
            {
                int minimalSteps = 1;

                // When the unbounded search already found MIN_WORDS_FOUND words, this loop is
                // skipped and those words are trimmed to the shortest ones below.
                while (wordsForSymbolFinal.Count < MIN_WORDS_FOUND && (minimalSteps <= maxSteps))
                {
                    wordsForSymbolFinal = getProducedWordsForSymbol(symbol, cfg.rules, minimalSteps++, null);
                }

                if (wordsForSymbolFinal.Count < MIN_WORDS_FOUND) {
                    wordsForSymbolFinal = wordsForSymbol;
                }
                else
                {
                    // OrderBy is stable, so words of equal symbol count keep the order in which
                    // they were produced.
                    wordsForSymbolFinal = wordsForSymbolFinal.OrderBy(w => w.Count).Take(MIN_WORDS_FOUND).ToList();
                }
                
            }
            
            return wordsForSymbolFinal[Utils.randomInteger(wordsForSymbolFinal.Count)];
        }

        /// <summary>
        /// Keeps the rules whose left symbol equals left, in their original order; returns an empty
        /// list when none match.
        /// </summary>
        public static List<GeneratorRule> getRulesWithLeft(List<GeneratorRule> ruleSet, GeneratorSymbol left)
        {
            List<GeneratorRule> rulesWithLeft = new List<GeneratorRule>();
            foreach (GeneratorRule rule in ruleSet)
            {
                if (rule.getLeftSymbol().Equals(left))
                    rulesWithLeft.Add(rule);
            }
            return rulesWithLeft;
        }

        /// <summary>
        /// Lists the words a symbol can derive. A terminal yields itself. A nonterminal yields the
        /// right sides of its terminal rules, plus, for each other rule, the words that
        /// Utils.generateCombinations makes from the word lists of that rule's right symbols. A
        /// stepsLeft of -1 means there is no depth bound; otherwise it counts the nonterminal
        /// levels still allowed.
        /// </summary>
        public static List<List<GeneratorSymbol>> getProducedWordsForSymbol(GeneratorSymbol sourceSymbol, List<GeneratorRule> rules, int stepsLeft, List<GeneratorSymbol> visitedSymbols)
        {
            List<List<GeneratorSymbol>> wordToReturn = new List<List<GeneratorSymbol>>();
            if (sourceSymbol.isTerminal())
            {
                List<GeneratorSymbol> terminalWordToReturn = new List<GeneratorSymbol>();
                terminalWordToReturn.Add(sourceSymbol);
                wordToReturn.Add(terminalWordToReturn);
                return wordToReturn;
            }

            List<GeneratorSymbol> visitedSymbolsWithMe = new List<GeneratorSymbol>();
            if (visitedSymbols != null)
                visitedSymbolsWithMe.AddRange(visitedSymbols);

            visitedSymbolsWithMe.Add(sourceSymbol);

            List<GeneratorRule> rulesWithThisLeftSymbol = getRulesWithLeft(rules, sourceSymbol);

            List<GeneratorRule> terminalRules = rulesWithThisLeftSymbol.Where(rule => rule.amITerminalRule()).ToList();
            wordToReturn.AddRange(terminalRules.Select(rule => rule.getRightSymbols()).ToList());

            // The unbounded search stops at the first level that has terminal rules, and a bound
            // of 0 allows only terminal rules. Example: for S → ab | aSb, stepsLeft -1 gives only
            // ab. With stepsLeft 1, aSb is also expanded by combining [a], [ab] and [b], with S
            // limited to 0 steps.
            if ((terminalRules.Count > 0 && stepsLeft == -1) || stepsLeft == 0)
                return wordToReturn;

            int nextStep = stepsLeft == -1 ? -1 : stepsLeft - 1;

            foreach (GeneratorRule rule in rulesWithThisLeftSymbol)
            {
                if (rule.amITerminalRule()) continue;

                // Without a depth bound, a rule is skipped when its right side names a symbol
                // already on the current recursion path, so a rule such as S → aSb cannot recurse
                // forever. Bounded mode allows such rules and stops once stepsLeft reaches 0.
                if (stepsLeft == -1 && rule.getRightSymbols().Where(rightSymbol => visitedSymbolsWithMe.Contains(rightSymbol)).Count() > 0) continue;

                var allWords = rule.getRightSymbols().Select(symbol => getProducedWordsForSymbol(symbol, rules, nextStep, visitedSymbolsWithMe)).ToList();

                // When any right symbol derives no word under the current bound, the rule can give
                // no word and is skipped.
                bool shouldSkip = false;
                foreach (var word in allWords)
                {
                    if (word.Count == 0)
                    {
                        shouldSkip = true;
                        break;
                    }
                }
                if (shouldSkip) continue;

                wordToReturn.AddRange(Utils.generateCombinations(allWords));
               
            }

            return wordToReturn;
        }
    }
}
