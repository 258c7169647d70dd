/*
 * Enumeration of four symbol kinds: terminal, nonterminal, start and universal.
 */
namespace GCS
{
    public enum SymbolType
    {
        stTerminal,
        stNonterminal,
        stStart,
        stUniversal,
    }
}
