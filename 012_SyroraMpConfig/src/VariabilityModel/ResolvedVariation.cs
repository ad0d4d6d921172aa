/*
 * Holds either one property value or a list of variants, and the other side stays empty.
 */
namespace Syrora.MpConfig.VariabilityModel;

public class ResolvedVariation {

    public readonly string    Property = string.Empty;
    public readonly string[]  Variants = Array.Empty<string>();

    public ResolvedVariation( bool isProperty, IEnumerable<string> values ) {
        if( values.Any() ) {
            if( isProperty ) {
                // Single throws if a property receives more than one value.
                Property = values.Single();
            } else {
                Variants = values.ToArray();
            }
        }
    }

    /// <summary>
    /// Matches the input against the property or any of the variants.
    /// </summary>
    public bool Contains( string input ) => Property == input || Variants.Contains( input );
}
