/*
 * Holds a language with an optional region, formats it as a bare, dash-joined or underscore-joined
 * tag, and builds one from three locale parts, all of which must be present.
 */
using System;
using System.Linq;

namespace Syrora.OneApp.Lib.UI.Translations.Contracts
{
    public sealed record LanguageCode(string Language, string Region)
    {
        public string NoRegion => Language;

        public string DashSeparated => Region is null ? NoRegion : $"{Language}-{Region}";

        public string UnderscoreSeparated => Region is null ? NoRegion : $"{Language}_{Region}";

        public static LanguageCode? FromUnicodeRegionExtensionPart(string? language, string? country, string? region)
        {
            if (language is null || country is null || region is null)
            {
                return null;
            }

            // True only when every character of region is a letter, so "gbzzzz" yields region
            // "GB", while "419" falls back to country.
            var number = region.All(char.IsLetter);

            if (!number)
            {
                return new LanguageCode(language, country);
            }

            var regionName = region[..2].ToUpper();
            return new(language, regionName);
        }
    }
}
