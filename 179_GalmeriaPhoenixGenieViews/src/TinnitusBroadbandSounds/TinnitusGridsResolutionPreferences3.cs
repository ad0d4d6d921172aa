/*
 * Holds the preference path and stored values for the tinnitus choice between three bands (0) and
 * maximum bands (1); the view model watches BandResolutionPath for changes.
 */
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.TinnitusBroadbandSounds
{
    public static class TinnitusGridsResolutionPreferences3
    {
        public static readonly PreferencePath BandResolutionPath = new PreferencePath
        {
            Category = "Tinnitus",
            Element = "TinnitusBandsResolution3"
        };

        public const int BandsMaxResolution = 1;
        public const int Bands3Resolution = 0;
    }
}
