/*
 * A plain data holder linking a variation to an instrument variant and hardware platform variants,
 * with a conformance flag.
 */
using System.Globalization;

namespace Syrora.MpConfig;

public class VariationMapping
{
    public string?                            Variation;
    public KeyValuePair<string, object?>?     InstrumentVariant;
    public string[]?                          HardwarePlatformVariants;
    public bool                               Conforming;

    public override string ToString()
        => string.Format( CultureInfo.CurrentCulture, Variation + (Conforming ? string.Empty : " [Not conforming]") );
}
