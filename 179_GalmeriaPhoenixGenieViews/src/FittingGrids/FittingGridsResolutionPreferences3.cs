/*
 * Preference location for the three-band choice, where stored value 1 selects three bands and 0
 * selects maximum bands.
 */
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.GenieViews.FittingGrids;

public static class FittingGridsResolutionPreferences3
{
    public const int BandsMaxResolution = 0;
    public const int Bands3Resolution = 1;
    
    public static readonly PreferencePath BandResolutionPath = new PreferencePath
    {
        Category = "Controls",
        Element = "FittingBandsResolution3"
    };
}
