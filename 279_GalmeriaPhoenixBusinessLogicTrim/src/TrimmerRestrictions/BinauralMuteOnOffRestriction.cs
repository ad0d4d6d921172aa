namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions;

/// <summary>
/// Restricts the trimmer to show only when local mute is applicable and
/// when the local mute WL constraint is not None.
/// If the binaural hardware constraint is 'WLWithMasterDisabled', the trimmer is ReadOnly.
/// </summary>
[Serializable]
public class BinauralMuteOnOffRestriction : TrimmerRestriction
{
    /// <summary>
    /// Shared across all instances, which relies on MuteOnOffRestriction holding no per-call state.
    /// </summary>
    static MuteOnOffRestriction localMuteRestriction = new MuteOnOffRestriction();

    public override bool IsReadOnly(RestrictionArguments arguments)
    {
        return LocalControlConfiguration.GetBinauralHardwareConstraints(arguments.InstrumentSelection, arguments.ProdRegs) == BinauralHardwareConstraint.WLWithMasterDisabled;
    }

    public override bool Applicable(RestrictionArguments arguments)
    {
        var result = true;
            
        // Local mute must apply on every selected side. Any one side failing clears the result.
        foreach (var side in arguments.InstrumentSelection.StrictSides())
        {
            RestrictionArguments localMuteArguments = new()
            {
                HIKey = arguments.InstrumentSelection.Value(side).InstrumentKey,
                InstrumentSelection = arguments.InstrumentSelection,
                ProdRegs = arguments.ProdRegs,
                QueryVariabilityModel = arguments.QueryVariabilityModel
            };
            result &= localMuteRestriction.Applicable(localMuteArguments);
        }
            
        switch (LocalControlConfiguration.GetBinauralHardwareConstraints(arguments.InstrumentSelection, arguments.ProdRegs))
        {
            case BinauralHardwareConstraint.None:
            case BinauralHardwareConstraint.WLWithMasterDisabled:
                return result;
            // Without a wireless link the trimmer always shows, whatever the local mute result.
            // Any constraint value not listed hides it.
            case BinauralHardwareConstraint.NoWL:
                return true;
            default:
                return false;
        }
    }
}
