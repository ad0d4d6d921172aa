/*
 * Holds shared paths for two pediatric fitting mode flags, which PediatricFittingModePreference
 * loads and saves as booleans in transient scope.
 */
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    internal static class PediatricFittingModePreferencePaths
    {
        /// <summary>
        /// Built once and reused on every read; the category text must equal the provider's
        /// category name for lookups to reach it.
        /// </summary>
        public static PreferencePath IsPediatricFittingModeAllowedPath { get; } =
            new PreferencePath { Category = "PediatricFittingMode", Element = "IsPediatricFittingModeAllowed" };
        
        public static PreferencePath ShowPediatricPanelAtLeastOncePath { get; } =
            new PreferencePath { Category = "PediatricFittingMode", Element = "ShowPediatricPanelAtLeastOnce" };

    }
}
