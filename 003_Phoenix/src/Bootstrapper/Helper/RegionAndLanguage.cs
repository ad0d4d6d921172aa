using System.Globalization;

namespace Phoenix.Bootstrapper.Helper
{
    /// <summary>
    /// Reads the machine's country or region settings for choosing a default market.
    /// </summary>
    public static class RegionAndLanguage
    {
        /// <summary>
        /// The locale name (language-region, e.g. "en-GB") of the current user's format settings;
        /// null when the settings name no region (the invariant or a neutral culture).
        /// </summary>
        public static string GetMachineCurrentLocation()
        {
            var culture = CultureInfo.CurrentCulture;
            return culture.IsNeutralCulture || string.IsNullOrEmpty(culture.Name) ? null : culture.Name;
        }
    }
}
