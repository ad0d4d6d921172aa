/*
 * Preference location for the reduced-band choice; the values are the reverse of the three-band
 * preference, with 1 for maximum and 0 for reduced.
 */
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.GenieViews.FittingGrids;

public static class FittingGridsResolutionPreferencesReduced
{
    public const int BandsMaxResolution = 1;
    public const int BandsReducedResolution = 0;
    
    public static readonly PreferencePath BandResolutionPath = new PreferencePath
    {
        Category = "Controls",
        Element = "FittingBandsResolutionReduced"
    };
}
