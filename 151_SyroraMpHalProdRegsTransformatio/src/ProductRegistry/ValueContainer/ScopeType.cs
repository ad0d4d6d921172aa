/*
 * Distinguishes general registry values from values that belong to a program.
 */
namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer
{
    internal enum ScopeType
    {
        General,
        Program,
    }
}
