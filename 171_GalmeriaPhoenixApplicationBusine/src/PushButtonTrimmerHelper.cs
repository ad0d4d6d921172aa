/*
 * Reads push button and local control trimmers from an already loaded trimmer set by matching
 * their path parts. It turns the string values into a boolean, an availability flag or a change
 * direction. Lookups scan in order and return the first match, and value tests compare against
 * literal strings.
 */
using Galmeria.Phoenix.BusinessLogic;
using TrimmerManager = Galmeria.Phoenix.BusinessLogic.TrimmerManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public static class PushButtonTrimmerHelper
{
    /// <summary>
    /// Looks the trimmer up by side and then tests its value, so a missing trimmer reads as false.
    /// A null unitName means LocalControl.
    /// </summary>
    public static bool ExtractTrimmerValue(IEnumerable<TrimmerManager.Trimmer> trimmers, StrictSide side, string trimmerName, string? unitName = null)
    {
        return ExtractTrimmerValue(TryGetSideTrimmer(trimmers, side, trimmerName, unitName));
    }

    /// <summary>
    /// Only the exact value Enable gives true. Null, Disable or any other value gives false.
    /// </summary>
    public static bool ExtractTrimmerValue(this TrimmerManager.Trimmer? trimmer)
    {
        if (trimmer == null)
            return false;

        return trimmer.Value == "Enable";
    }

    /// <summary>
    /// A trimmer counts as available unless it is missing or its value is NotAvailable, so Disable
    /// still counts as available.
    /// </summary>
    public static bool IsAvailable(this TrimmerManager.Trimmer? trimmer)
    {
        return trimmer != null && trimmer.Value != "NotAvailable";
    }

    /// <summary>
    /// Returns the first trimmer whose unit (LocalControl when unitName is null) and name both
    /// match. Its side part must equal the side's enum name or be the star wildcard, so a trimmer
    /// written for all sides serves both. For example, asking for Left matches a path whose side is
    /// *.
    /// </summary>
    public static TrimmerManager.Trimmer? TryGetSideTrimmer(this IEnumerable<TrimmerManager.Trimmer> trimmers, StrictSide side, string trimmerName, string? unitName = null)
    {
        foreach (var trimmer in trimmers)
        {
            var unit = TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Unit);
            var name = TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Name);
            var trimmerSide = TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Side);

            if (unit == (unitName ?? "LocalControl") && name == trimmerName)
            {
                if (trimmerSide == side.ToString() || TrimmerPath.IsStar(trimmerSide))
                    return (trimmer);
            }
        }
        return (null);
    }

    /// <summary>
    /// Returns the first trimmer of that name in the Binaural unit, but only on the Vhi system
    /// part. Trimmers of the same name on other system parts are skipped.
    /// </summary>
    public static TrimmerManager.Trimmer? TryGetBinauralTrimmer(this IEnumerable<TrimmerManager.Trimmer> trimmers, string trimmerName)
    {
        foreach (var trimmer in trimmers)
        {
            var unit = TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Unit);
            var name = TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Name);
            var systemPart = TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.SystemPart);

            if (unit == ("Binaural") && name == trimmerName)
            {
                if (systemPart == SystemPart.Vhi.ToString())
                    return (trimmer);
            }
        }
        return (null);
    }

    /// <summary>
    /// Always looks in the LocalControl unit. A missing trimmer or any value other than Up, Down or
    /// TurnAround gives NotAvailable.
    /// </summary>
    public static PushButtonChangeDirection GetPushButtonChangeDirection(this IEnumerable<TrimmerManager.Trimmer> trimmers, StrictSide side, string trimmerName)
    {
        var trimmer = TryGetSideTrimmer(trimmers, side, trimmerName);
        if (trimmer is null)
            return PushButtonChangeDirection.NotAvailable;

        if (trimmer.Value == "Up") 
            return PushButtonChangeDirection.Up;

        if (trimmer.Value == "Down") 
            return PushButtonChangeDirection.Down;

        if (trimmer.Value == "TurnAround")
            return PushButtonChangeDirection.TurnAround;

        return PushButtonChangeDirection.NotAvailable;
    }

    /// <summary>
    /// Tests only the name string, against the four listed names with exact matching. It does not
    /// look at any trimmer.
    /// </summary>
    public static bool IsBinauralTrimmer(this string trimmerName)
    {
        if (trimmerName == "BinauralProgramChangeOnOff" ||
            trimmerName == "BinauralMuteOnOff" ||
            trimmerName == "BinauralVolumeControlOnOff" ||
            trimmerName == "BinauralTinnitusVolumeControlOnOff")
        {
            return (true);
        }
        return (false);
    }

}
