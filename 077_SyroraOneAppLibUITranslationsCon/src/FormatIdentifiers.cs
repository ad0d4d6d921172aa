/*
 * Holds the single-letter identifiers for bold and new-line formatting as compile-time constants.
 */
namespace Syrora.OneApp.Lib.UI.Translations.Contracts;

public static class FormatIdentifiers
{
    public const string BoldFormatIdentifier = "b";
    public const string NewLineFormatIdentifier = "n";
}
