namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions;

/// <summary>
/// Restricts the trimmer to show only when nearlink radio is None.
/// </summary>
[Serializable]
public class BinauralBroadbandOnOffRestriction: TrimmerRestriction
{
    public override bool Applicable(RestrictionArguments arguments)
    {
        // Any single instrument without a nearlink radio is enough.
        return arguments.InstrumentSelection.AsEnumerable().Any(i => i.InstrumentKey.NearLinkRadio() == "HIPC.NearlinkRadio.None");
    }
}
