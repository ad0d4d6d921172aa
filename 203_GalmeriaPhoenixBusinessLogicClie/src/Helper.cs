using Galmeria.Phoenix.BusinessLogic.RealEarEngine;

namespace Galmeria.Phoenix.BusinessLogic.ClientEngine;

using Galmeria.Phoenix.BusinessLogic;

public static class Helper
{
    /// <summary>
    /// 216 months is 18 years; ages below it are treated as a child.
    /// </summary>
    private const int ChildNumberOfMonths = 216;

    public static bool IsChild(int ageInMonths) => ageInMonths < ChildNumberOfMonths;
    public static bool IsAdult(int ageInMonths) => ! IsChild(ageInMonths);

    /// <summary>
    /// Compares 2 sets of personalization rules.
    /// </summary>
    /// <param name="first">First personalization rule set.</param>
    /// <param name="second">Second personalization rule set.</param>
    /// <param name="rationale">Rationale used for personalization (currently only VACPlus supports BrightnessRule and SoftGainRule).</param>
    /// <returns>True if sets are the same, false otherwise.</returns>
    public static bool ArePersonalizationRulesEqual(PersonalizationRule[]? first, PersonalizationRule[]? second, string? rationale)
    {
        // Two null sets count as equal, but null and non-null sets do not.
        if (first == null)
        {
            return second == null;
        }

        if (second == null)
        {
            return false;
        }

        var firstRules = first.AsEnumerable();
        var secondRules = second.AsEnumerable();

        // A null rationale keeps every rule in the comparison, so brightness and soft gain rules
        // still count.
        if (rationale != null && ! rationale.Equals("FVM.FittingRationale.VACPlus"))
        {
            // Brightness rules and SoftGainRule are only supported in VACPlus, so ignore them in other rationales
            firstRules = first.Where(p => !(p is BrightnessRule)).Where(p => !(p is SoftGainRule));
            secondRules = second.Where(p => !(p is BrightnessRule)).Where(p => !(p is SoftGainRule));
        }

        // Counts plus two-way membership make this an order-independent comparison; duplicates are
        // not matched one-to-one, so {A, A, B} equals {A, B, B}.
        return firstRules.Count() == secondRules.Count() && firstRules.All(p => secondRules.Any(p.Equals)) && secondRules.All(r => firstRules.Any(r.Equals));
    }

    /// <summary>
    /// Returns the name of the rationale used for the first program on each side, based on the instrument selection
    /// or, if not available, the patient's fitting rationale.
    /// </summary>
    /// <param name="sessionData">The session data.</param>
    /// <returns>The name of the rationale used for the first program, per side.</returns>
    public static Sideable<string?> GetP1RationaleNames(SessionData? sessionData)
    {
        Sideable<string?> rationale = new();

        // Both sides are always filled, even when no instrument is selected on one side.
        foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
        {
            // Only the first program setup is used, which is taken to be P1; a side without setups
            // falls back to the patient's rationale, and the result may be null.
            string? rationaleName = sessionData?.InstrumentSelection?.Value(side)?.Programs?.ProgramSetups?.FirstOrDefault()?.RationaleName
                ?? sessionData?.ClientData?.ClinicalPatient?.FittingRationaleId;
            rationale.Assign(side, rationaleName);
        }
        return rationale;
    }

    internal static void CheckIfMeasurementRecdShallBeReevaluated(SessionData? sessionData, int ageFromLastSession)
    {
        // -1 means there is no previous session age, so nothing is reevaluated.
        if (ageFromLastSession == -1) { return; }

        // Only a child whose age increased since the last session needs measured RECD reviewed; an
        // adult's age or an unchanged age is ignored.
        if (sessionData?.ClientData?.ClinicalPatient != null && sessionData.OfficeSession != null && IsChild(ageFromLastSession)
            && sessionData.ClientData.ClinicalPatient.AgeInMonths > ageFromLastSession)
        {
            foreach (var rECD in sessionData.ClientData.ClinicalPatient.RealEarData.AsEnumerable())
            {
                if (rECD.DataOriginRECD == RealEarDataOrigin.Measured)
                {
                    // One measured ear is enough to set the flag; it is only ever set here, never
                    // cleared.
                    sessionData.OfficeSession.ReevaluateMeasuredRecd = true;
                    break; //stop when 1 item met
                }
            }
        }
    }


}
