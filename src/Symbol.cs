/*
 * Represents a grammar symbol as one character plus a SymbolType. Equality needs both to match,
 * while the hash uses only the character, so same-character symbols of different types collide but
 * stay unequal. findSymbolByString searches a list linearly by character alone and returns the
 * stored instance. Rule relies on that instance because it compares symbols by reference.
 */
using System;
using System.Collections.Generic;

namespace GCS
{
    [Serializable]
    public class Symbol
    {
        private char value;
        private SymbolType type;

        public Symbol(char value, SymbolType type)
        {
            this.value = value;
            this.type = type;
        }

        public Symbol()
        {
        }

        public char Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public SymbolType Type
        {
            get { return type; }
            set { type = value; }
        }

        public Boolean isTerminal()
        {
            return type == SymbolType.stTerminal;
        }

        public Boolean isNonterminal()
        {
            // Start symbols also count as nonterminals.
            return type == SymbolType.stNonterminal || type == SymbolType.stStart;
        }

        public Boolean isStart()
        {
            return type == SymbolType.stStart;
        }

        public Boolean isUniversal()
        {
            return type == SymbolType.stUniversal;
        }

        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            Symbol s = obj as Symbol;
            if ((Object)s == null)
            {
                return false;
            }

            return (value == s.value) && (type == s.type);
        }

        public Boolean Equals(Symbol s)
        {
            if (s == null)
            {
                return false;
            }

            return (type == s.type) && (value == s.value);
        }

        /// <summary>
        /// The char converts implicitly to its code, so 'S' hashes to 83.
        /// </summary>
        public override int GetHashCode()
        {
            return value;
        }

        public override string ToString()
        {
            return value.ToString();
        }

        /// <summary>
        /// Only the first character is used; an empty string throws IndexOutOfRangeException.
        /// </summary>
        public static Symbol findSymbolByString(List<Symbol> symbols, String symbolToCheck)
        {
            return findSymbolByString(symbols, symbolToCheck[0]);
        }

        /// <summary>
        /// Returns the first symbol with that character whatever its type, or null if none matches.
        /// </summary>
        public static Symbol findSymbolByString(List<Symbol> symbols, char symbolToCheck)
        {
            Symbol found = null;
            foreach (Symbol symbol in symbols)
            {
                if (symbol.Value.Equals(symbolToCheck))
                {
                    found = symbol;
                    break;
                }
            }
            return found;
        }
    }
}
