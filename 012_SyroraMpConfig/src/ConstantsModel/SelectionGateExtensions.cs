/*
 * Formats a selection gate's value as text. Strings are returned as-is, ints use the current
 * culture and doubles use the invariant culture. Any other gate type, or null, yields null.
 */
using System.Globalization;

namespace Syrora.MpConfig.ConstantsModel;

public static class SelectionGateExtensions
{
    public static string ToStringValue(this SelectionGate gate)
    {
        switch (gate)
        {
            case SelectionGateString g:
                return g.Value;

            case SelectionGateInt g:
                return g.Value.ToString();
            
            case SelectionGateDouble g:
                return g.Value.ToString(CultureInfo.InvariantCulture);
        }

        return null;
    }
}
