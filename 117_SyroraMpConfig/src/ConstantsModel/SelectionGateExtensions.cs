/*
 * Converts a selection gate to text: string gates give their value as is, int gates use ToString,
 * double gates use the invariant culture, and any other gate gives null.
 */
using System.Globalization;

namespace Syrora.MpConfig.ConstantsModel;

public static class SelectionGateExtensions
{
    public static string? ToStringValue(this SelectionGate gate)
    {
        return gate switch
        {
            SelectionGateString gateString => gateString.Value,
            SelectionGateInt gateInt => gateInt.Value.ToString(),
            SelectionGateDouble gateDouble => gateDouble.Value.ToString(CultureInfo.InvariantCulture),
            _ => null
        };
    }
}
