/*
 * Holds the preference path and stored values for the tinnitus choice between reduced bands (0)
 * and maximum bands (1); a change to this path makes the view model switch grids.
 */
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.TinnitusBroadbandSounds
{
    public static class TinnitusGridsResolutionPreferencesReduced
    {
        public static readonly PreferencePath BandResolutionPath = new PreferencePath
        {
            Category = "Tinnitus",
            Element = "TinnitusBandsResolutionReduced"
        };

        public const int BandsMaxResolution = 1;
        public const int BandsReducedResolution = 0;
    }
}
