/*
 * Makes the trimmer read-only for one instrument when that instrument has neither a push button
 * nor wireless RF, the opposite side is selected and has one of them, and the binaural master is
 * not both enabled and on. Program slot P1Mic is never restricted, and a locator without a side
 * throws ArgumentException.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions;

/// <summary>
/// Restricts the trimmer to ReadOnly if:
/// 1: master on + 2.4G
/// or
/// 2: 2.4G + master off. Restriction applies ReadOnly for one of both IHA controls
/// </summary>
[Serializable]
public class BinauralAntiFeedbackFmSwitchReadOnlyRestriction : TrimmerRestriction
{
    /// <summary>
    /// The path uses Side=* to match the BinauralCoordination register on either side, which is the
    /// register IsBinauralMasterEnabledAndOn reads.
    /// </summary>
    public override string[] InvalidateWhenProdRegsChanges
    {
        get { return new string[] { "SystemPart=HearingInstrument\\Side=*\\Unit=BinauralMasterControl\\Name=BinauralCoordination" }; }
    }

    public override bool IsReadOnly(RestrictionArguments arguments)
    {
        return IsOnlyEnabledBinaurallyAndMasterOff(arguments);
    }

    private bool IsOnlyEnabledBinaurallyAndMasterOff(RestrictionArguments arguments)
    {
        HipcConfiguration hiKey = arguments.HIKey;
        ProgramSlot? slot = arguments.Locator.ProgramSlot;
        StrictSide? side = arguments.Locator.Side;
        if (!side.HasValue)
        {
            throw new ArgumentException("Unknown side");
        }
        if (slot.HasValue && slot.Value == ProgramSlot.P1Mic)
        {
            return false;
        }

        if (HasPushButtonOrBLE(hiKey))
        {
            return false;
        }

        // Example: left has no controls and right has a push button. If either side lacks an NL4
        // radio, the master check returns false and the left trimmer becomes read-only.
        if (arguments.InstrumentSelection.HasSide(side.Value.Flip()) && IsBinauralMasterEnabledAndOn(arguments) == false && HasPushButtonOrBLE(arguments.InstrumentSelection.Value(side.Value.Flip()).InstrumentKey) == true)
        {
            return true;
        }

        return false;

    }

    private static bool HasPushButtonOrBLE(HipcConfiguration hiKey)
    {
        return hiKey.HasAnyPushButton() || hiKey.WirelessRF() == "HIPC.WirelessRF.Yes";
    }

    private static bool IsBinauralMasterEnabledAndOn(RestrictionArguments arguments)
    {
        // Only the left side's BinauralCoordination register is read, and SingleOrDefault throws
        // if more than one matches.
        if (arguments.InstrumentSelection.HasBoth() && arguments.InstrumentSelection.Left.InstrumentKey.NearLinkRadio() == "HIPC.NearlinkRadio.NL4" && arguments.InstrumentSelection.Right.InstrumentKey.NearLinkRadio() == "HIPC.NearlinkRadio.NL4")
        {
            var binauralMasterControl = arguments.ProdRegs.ProdRegs().GetProdRegs<StringProdRegs>("BinauralMasterControl", "BinauralCoordination", StrictSide.Left).SingleOrDefault();

            if (binauralMasterControl?.Value == LocalControlConfiguration.EnableOption)
            {
                return true;
            }
        }

        return false;
    }
}
