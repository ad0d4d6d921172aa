/*
 * Bundles an instrument family key with its optional tooltip mapping and optional overview, plus a
 * list of extended none styles.
 */
namespace Galmeria.Phoenix.GenieViews.InstrumentSelection;

using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

public class FamilySetup
{
    public FamilySetup()
    { 
        ExtendedNoneStyles = Array.Empty<string>();
    }

    public FamilySetup(FamilyToolTipMapping?familyToolTipMapping, FamilyKey family, FamilyOverview? familyOverview, string[]? extendedNoneStyles = null)
    {
        ToolTipMapping = familyToolTipMapping;
        Family = family;
        FamilyOverview = familyOverview;
        // A null argument becomes an empty array, so ExtendedNoneStyles is never null after either
        // constructor.
        ExtendedNoneStyles = extendedNoneStyles ?? Array.Empty<string>();
    }

    public FamilyToolTipMapping? ToolTipMapping { get; set; }

    public FamilyKey Family { get; set; }

    public FamilyOverview? FamilyOverview { get; set; }

    public string[] ExtendedNoneStyles { get; }
}
