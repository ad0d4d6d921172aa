/*
 * Holds a region's name, number and control value; ToString uses the invariant culture, so the
 * number's decimal separator does not vary.
 */
using System.Globalization;

namespace Syrora.MpHal.EffectsTransformationEngine;
internal class RegionDefinition
{
    public string Name
    { get; set; }

    public double Number
    { get; set; }

    public string Control
    { get; set; }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "Name: {0}, Number: {1}, Control: {2}", Name, Number, Control);
    }
}
