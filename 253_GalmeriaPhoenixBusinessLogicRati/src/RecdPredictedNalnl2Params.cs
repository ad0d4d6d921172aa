namespace Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native;

/// <summary>
/// Holds the inputs for INativeRationaleApi.RecdPredictedNALNL2. The other RECD and REUG
/// predictions take plain arguments instead. All four values are set once and read-only.
/// </summary>
public class RecdPredictedNalnl2Params
{
    public int AgeInMonths { get; }
    public int Earpiece { get; }
    public GenderId Gender { get; }
    public bool ApplyCouplerConversionIteToBte { get; }

    public RecdPredictedNalnl2Params(int ageInMonths, int earpiece, GenderId gender, bool applyCouplerConversionIteToBte)
    {
        AgeInMonths = ageInMonths;
        Earpiece = earpiece;
        Gender = gender;
        ApplyCouplerConversionIteToBte = applyCouplerConversionIteToBte;
    }
}
