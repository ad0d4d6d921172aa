using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI {
    /// <summary>
    /// Provides support for design-time locales.
    /// en-XA: resource strings are made 120% as long as the original string.
    /// en-XB: resource strings are made 150% as long as the original string.
    /// en-XC: resource strings are made 200% as long as the original string.
    /// en-XD: resource strings are made 300% as long as the original string.
    /// </summary>
    public static class DesignTimeStringExtensions {
        /// <summary>
        /// Locale id for the plain design-time language. Strings for it come back from
        /// BuildDesignTimeString unchanged.
        /// </summary>
        internal const string DesignTimeLocaleId = "en-TT";
        internal const string DesignTimeLocaleName = "DesignTime";

        /// <summary>
        /// With this locale, TryGetDesignTimeString returns the resource key itself instead of the
        /// text, so every label shows which key it comes from.
        /// </summary>
        internal const string DesignTimeKeyOnlyLocaleId = "en-TTko";
        internal const string DesignTimeKeyOnlyLocaleName = "Design Time - keys only";

        /// <summary>
        /// The 120% to 300% locales lengthen each resource string by the given factor.
        /// CoerceDesignTimeLocaleToLoad maps them, and the key-only locale, to DesignTimeLocaleName
        /// for loading.
        /// </summary>
        internal const string DesignTime120PercentLongerLocaleId = "en-XA";
        internal const string DesignTime120PercentLongerName = "Design Time - (120%) *";
        internal const string DesignTime120PercentLongerDescription = "When working on the UI it should be considered how the screen would look in languages with longer strings than English. As a rule of thumb to accommodate translations, ensure enough space for 20% longer strings";

        internal const string DesignTime150PercentLongerLocaleId = "en-XB";
        internal const string DesignTime150PercentLongerName = "Design Time - (150%)";

        internal const string DesignTime200PercentLongerLocaleId = "en-XC";
        internal const string DesignTime200PercentLongerName = "Design Time - (200%)";

        internal const string DesignTime300PercentLongerLocaleId = "en-XD";
        internal const string DesignTime300PercentLongerName = "Design Time - (300%)";

        internal const string UiTestLanguageLocaleId = "en-TC";
        internal const string UiTestLanguageLocaleName = "UiTestLanguage";

        // runtime checks for available design time locales
        private static readonly string[] DesignTimeLocales = new[] {
            DesignTimeLocaleName,
            DesignTimeKeyOnlyLocaleId,
            UiTestLanguageLocaleId,
            DesignTime120PercentLongerLocaleId,
            DesignTime150PercentLongerLocaleId,
            DesignTime200PercentLongerLocaleId,
            DesignTime300PercentLongerLocaleId
        };

        /// <summary>
        ///    Checks whether specifed locale is a design time locale.
        /// </summary>
        /// <param name="locale">Locale to evaluate</param>
        /// <returns>True if specified <paramref name="locale" /> is a design time locale; false othervise</returns>
        public static bool IsDesignTimeLocale(this string locale) {
            // A null or empty locale is never a design-time locale, so callers can pass an unset
            // locale without a check.
            if (string.IsNullOrEmpty(locale)) {
                return false;
            }

            return DesignTimeLocales.Contains(locale);
        }

        /// <summary>
        /// Returns string for specified <paramref name="resourceKey" /> and <paramref name="locale"/>. Even if the <paramref name="locale" /> is not a design time locale, design-time support still may be needed.
        /// </summary>
        /// <remarks>
        /// This is just an extension method since the UI depends upon the default locale methods anyways, so there's no sense in creating an additional layer to wrap the calls.
        /// </remarks>
        /// <param name="resourceKey">String token</param>
        /// <param name="locale">A specific locale to get the design time string for</param>
        /// <param name="mainResources">Main Resources resource dictionary, required in order to get the requested string</param>
        /// <param name="returnedString">String to return, if available, otherwise null</param>
        /// <returns>True, if a value was available for the specified key, false otherwise</returns>
        public static bool TryGetDesignTimeString(string resourceKey, string locale, ResourceDictionary mainResources, out string returnedString) {
            // The dictionary is checked first, even for the key-only locale, which never reads it.
            if (mainResources == null) {
                throw new ArgumentNullException("mainResources");
            }

            // The key-only locale needs no lookup, so a key missing from the dictionary still
            // returns true and shows as the key.
            if (IsDesignTimeLocale(locale) && locale == DesignTimeKeyOnlyLocaleId) {
                returnedString = resourceKey;
                return true;
            }

            // Warn if missing
            if (!mainResources.Contains(resourceKey)) {
                // A missing key is logged, and the key wrapped in question marks is returned so
                // the gap stays visible on screen. The method still reports false.
                LoggingExtensions.Logger(typeof(DesignTimeStringExtensions)).Warn(
                    "Requested string resource does not exist. Resource Key='{0}', Locale = '{1}'.", resourceKey, locale);
                returnedString = "?" + resourceKey + "?";
                return false;
            }

            // An existing value is converted with ToString before it is lengthened.
            // BuildDesignTimeString throws for a locale it does not list.
            returnedString = BuildDesignTimeString(mainResources[resourceKey].ToString(), locale);
            return true;
        }

        public static string BuildDesignTimeString(string originalString, string locale) {
            // These locales keep the text as it is. Only the percentage locales change its length.
            if (locale == DesignTimeLocaleName || locale == DesignTimeKeyOnlyLocaleId || locale == UiTestLanguageLocaleId) {
                return originalString;
            }

            switch (locale) {
                case DesignTime120PercentLongerLocaleId:
                    return GetStringMultiplied(originalString, 1.2);
                case DesignTime150PercentLongerLocaleId:
                    return GetStringMultiplied(originalString, 1.5);
                case DesignTime200PercentLongerLocaleId:
                    return GetStringMultiplied(originalString, 2.0);
                case DesignTime300PercentLongerLocaleId:
                    return GetStringMultiplied(originalString, 3.0);
                default:
                    // Any other locale is refused, so this method must only be reached with a
                    // locale from the lists above.
                    throw new InvalidOperationException(locale + " is not design time supported. Use this extension only for design time locales!");
            }
        }

        /// <summary>
        /// These are the extra entries offered as selectable languages. The plain design-time and
        /// UI test locales are not among them. Only the 120% entry carries a description.
        /// </summary>
        public static IEnumerable<UiResourceInfo> CreateAdditionalDesignTimeLocales() {
            var keyOnlyLocale = new UiResourceInfo(DesignTimeKeyOnlyLocaleId, DesignTimeKeyOnlyLocaleName, null, false);
            var locale120Longer = new UiResourceInfo(DesignTime120PercentLongerLocaleId, DesignTime120PercentLongerName, null, DesignTime120PercentLongerDescription, false);
            var locale150Longer = new UiResourceInfo(DesignTime150PercentLongerLocaleId, DesignTime150PercentLongerName, null, false);
            var locale200Longer = new UiResourceInfo(DesignTime200PercentLongerLocaleId, DesignTime200PercentLongerName, null, false);
            var locale300Longer = new UiResourceInfo(DesignTime300PercentLongerLocaleId, DesignTime300PercentLongerName, null, false);

            return new[] {
                keyOnlyLocale,
                locale120Longer,
                locale150Longer,
                locale200Longer,
                locale300Longer
            };
        }

        /// <summary>
        /// Translates design locale to one appropriate for LocalizationManager in case of UI related ones.
        /// </summary>
        public static string CoerceDesignTimeLocaleToLoad(this string locale) {
            // The length and key-only variants all load the same DesignTimeLocaleName resources.
            // They differ only when a string is built.
            if (locale == DesignTimeKeyOnlyLocaleId ||
                locale == DesignTime120PercentLongerLocaleId ||
                locale == DesignTime150PercentLongerLocaleId ||
                locale == DesignTime200PercentLongerLocaleId ||
                locale == DesignTime300PercentLongerLocaleId) {
                return DesignTimeLocaleName;
            }

            return locale;
        }

        /// <summary>
        /// Longer tokens come before their prefixes, for example "{0:0." before "{0" before "{".
        /// This way the longest trailing fragment is matched and blanked as a whole.
        /// </summary>
        private static readonly string[] specialTokens = {
                                                             "{0:0.", "{0:0", "{0:", "{0", "{1", "{2", "{3", "{4", "{5", "<b>", "<b",
                                                             "<i>", "<i", "[b]", "[b", "[i]", "[i", "{", "[", "<"
                                                         };

        private static string GetStringMultiplied(string originalString, double multiplyFactor) {
            // A factor of 1 or less would add nothing, so it is rejected.
            if (multiplyFactor <= 1.0) {
                throw new ArgumentException("Multiply factor should be greater than 1", "multiplyFactor");
            }

            // The added characters repeat the original string, so the appended text matches the original in character shapes.
            var multiplyLength = (multiplyFactor * originalString.Length) - originalString.Length;
            var stringBuilder = new StringBuilder();
            // The loop runs while i is below a double, so any fractional part rounds up. For
            // example, "abcd" with factor 1.5 needs 2 extra characters and becomes "abcdab". An
            // empty string adds nothing, and the modulo is never reached.
            for (var i = 0; i < multiplyLength; i++) {
                stringBuilder.Append(originalString[i % originalString.Length]);
            }

            // Only the appended part is checked for a trailing token, so the original text is
            // never altered.
            return originalString + HandleSpecialTokens(stringBuilder.ToString());
        }

        private static string HandleSpecialTokens(string input) {
            // Only the first matching token is replaced, by spaces of the same length. The total
            // length stays the same, and no half-open placeholder or markup tag is left at the
            // end.
            foreach (var token in specialTokens) {
                if (input.EndsWith(token)) {
                    return input.Substring(0, input.Length - token.Length) + FillSpaces(token.Length);
                }
            }
            return input;
        }

        private static string FillSpaces(int length) {
            return new string(' ', length);
        }


    }
}
