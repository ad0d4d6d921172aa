/*
 * Symbol contract: a name and an equality check against another symbol.
 */
namespace Gallavia.Common
{
    public interface ISymbol
    {
        string name { get; }
        bool isEqual(ISymbol symbol);
    }
}
