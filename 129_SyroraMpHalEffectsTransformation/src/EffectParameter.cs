/*
 * Holds the name, link, array dimensions and runtime type of one parameter, and renders the type
 * and size for validation messages.
 */
using System.Globalization;

namespace Syrora.MpHal.EffectsTransformationEngine;

internal class EffectParameter
{
    public string Name
    { set; get; }

    public string Link
    { set; get; }

    public int[] Dimensions
    { set; get; }

    public Type ValueType
    {
        get; set;
    }

    /// <summary>
    /// Only the first two dimensions are shown; for example double[] with Dimensions [3] gives
    /// Type: 'Double[] Size: '3''. ValueType must be set.
    /// </summary>
    public override string ToString()
    {
        var sizeDescription = string.Empty;
        if (Dimensions != null && Dimensions.Any())
        {
            if (Dimensions.Length == 1)
            {
                sizeDescription = $" Size: '{Dimensions[0]}'";
            }
            else
            {
                sizeDescription = $" Size: '[{Dimensions[0]},{Dimensions[1]}]'";
            }
        }
        return string.Format(CultureInfo.InvariantCulture, "Type: '{0}{1}'", ValueType.Name, sizeDescription);
    }
}
