/*
 * Finds the subdirectory of a document root that best fits a culture, where the root is taken
 * relative to the application's base directory. Directory names are compared without regard to
 * case. The search tries, in order, the full culture name, the two-letter language, any directory
 * starting with that language followed by a hyphen, and finally one named DEFAULT. The result is
 * null when the root is missing or when no step matches, and an error is logged in the second
 * case.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.FileFormat
{
    public static class CustomDocumentDirectories
    {
        public static string FindDirectoryForCulture(string rootDirectory, CultureInfo culture)
        {
            // Path.Combine returns the second path unchanged when it is rooted, so an absolute
            // root stays as it is.
            rootDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, rootDirectory);
            if (!Directory.Exists(rootDirectory))
                return null;

            // Only the names of the immediate subdirectories are compared.
            var availableCultures = Directory.EnumerateDirectories(rootDirectory)
                                             .Select(Path.GetFileName)
                                             .ToList();

            string cultureId = culture.Name;
            string foundCulture = availableCultures.FirstOrDefault(
                                                      g => string.Compare(g, cultureId, StringComparison.OrdinalIgnoreCase) == 0);
            if (foundCulture != null)
                return Path.Combine(rootDirectory, foundCulture);

            cultureId = culture.TwoLetterISOLanguageName;
            foundCulture = availableCultures.FirstOrDefault(
                                                g => string.Compare(g, cultureId, StringComparison.OrdinalIgnoreCase) == 0);
            if (foundCulture != null)
                return Path.Combine(rootDirectory, foundCulture);

            // For culture "de-AT" with only "de-DE" present, the first two steps fail and this
            // prefix match picks "de-DE". When several directories match, the first one in
            // enumeration order wins.
            cultureId = culture.TwoLetterISOLanguageName + "-";
            foundCulture = availableCultures.FirstOrDefault(
                                                g => g.StartsWith(cultureId, StringComparison.OrdinalIgnoreCase));
            if (foundCulture != null)
                return Path.Combine(rootDirectory, foundCulture);

            foundCulture = availableCultures.FirstOrDefault(
                                                g => string.Compare(g, "DEFAULT", StringComparison.OrdinalIgnoreCase) == 0);
            if (foundCulture == null)
            {
                typeof(CustomDocumentDirectories).Logger().Error("Requested a custom document directory for the language '{0}'. No directory for that language exists, and there is no default directory.", cultureId);
                return null;
            }

            return Path.Combine(rootDirectory, foundCulture);
        }
    }
}
