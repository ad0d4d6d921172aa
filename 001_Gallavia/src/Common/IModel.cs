/*
 * Device model contract: symbol, display label and an equality check.
 */
namespace Gallavia.Common
{
    public interface IModel
    {
        ISymbol symbol { get; }
        string label { get; }
        bool isEqual(IModel model);
    }
}
