/*
 * Computes bit widths, either from a property's type, value range, precision, restrictions and
 * byte limit, or from a set of strings.
 */
namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition
{
    internal interface IBitSizeCalculator
    {
        int Calculate(PropertyType type, double minValue, double maxValue, int precision, string[] restrictions, int maxBytes);
        int Calculate(string[] strings);
    }
}
