/*
 * Names the noise suppression unit's trimmers, then finds, reads and tests them. Paths are built
 * with TrimmerPath and used in one of two ways. Either they are matched against an already loaded
 * trimmer set by their name, program slot, unit and side parts, or they are passed with a session
 * id to the trimmer manager's QueryTrimmerPaths and GetTrimmers. The three pediatric
 * directionality checks share one private query for a side on the Hi system part. The two noise
 * reduction checks query the noise management trimmer of the active program on the Vhi system
 * part.
 */
using Galmeria.Phoenix.BusinessLogic;
using TrimmerManager = Galmeria.Phoenix.BusinessLogic.TrimmerManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public static class NoiseSuppressionTrimmerHelper
{
    /// <summary>
    /// This unit part is used by CreateTrimmerPath, by the slot-aware TryGetTrimmer and by every
    /// trimmer manager query below.
    /// </summary>
    public const string UnitName = "NoiseSuppression";

    public const string NRInSimpleTrimmerName = "NoiseReductionAttenuationInSimple";
    public const string RemNoiseReductionInSimpleTrimmerName = "RemNoiseReductionAttenuationInSimple";

    public const string NRInComplexTrimmerName = "NoiseReductionAttenuationInComplex";
    public const string RemNoiseReductionInComplexTrimmerName = "RemNoiseReductionAttenuationInComplex";

    public const string NRTransitionTrimmerName = "BeamFormerAndNoiseReductionTransition";

    public const string SideableDynamicTargetLossCompensationName = "SideableDynamicTargetLossCompensation";
    public const string DynamicTargetLossCompensationName = "DynamicTargetLossCompensation";

    public const string SensorFusedAutomaticsName = "SensorFusedAutomatics";

    public const string NoiseManagementTrimmerName = "NoiseManagement";
    public const string RemNoiseManagementTrimmerName = "RemNoiseManagement";

    public const string BeamFormerPatternTrimmerName = "BeamFormerPattern";
    public const string SideableOmniDirectionalityPatternsTrimmerName = "SideableOmniDirectionalityPatterns";
    public const string OmniDirectionalityPatternsTrimmerName = "OmniDirectionalityPatterns";

    public const string SideableBeamFormerPatternPFMTrimmerName = "SideableBeamFormerPatternPFM";

    public const string NoiseReductionAttenuationInSimplePFM = "NoiseReductionAttenuationInSimplePFM";

    public const string NoiseReductionAttenuationInComplexPFM = "NoiseReductionAttenuationInComplexPFM";

    public const string BeamFormerAndNoiseReductionTransitionPFM = "BeamFormerAndNoiseReductionTransitionPFM";

    public const string RemBeamFormerPatternTrimmerName = "RemBeamFormerPattern";

    public const string SideableNoiseReductionAttenuationTrimmerName = "SideableNoiseReductionAttenuation";

    public const string SideableTransientNoiseReductionTrimmerName = "SideableTransientNoiseReduction";

    public const string SideableTransientNoiseAttenuationTrimmerName = "SideableTransientNoiseAttenuation";

    public const string SideableBeamFormerPatternTrimmerName = "SideableBeamFormerPattern";

    public const string RemSideableBeamFormerPatternTrimmerName = "RemSideableBeamFormerPattern";

    public const string SideableBeamFormerAndNoiseReductionTransitionTrimmerName = 
        "SideableBeamFormerAndNoiseReductionTransition";

    public const string SideableWindNoiseReductionControl = "SideableWindNoiseReductionControl";

    public const string NewSideableWindNoiseReductionControl = "NewSideableWindNoiseReductionControl";

    public const string SideableBeamFormerAdaptationPerformanceTrimmerName = "SideableBeamFormerAdaptationPerformance";

    /// <summary>
    /// Passes null as the trimmer name, in the same way as the whole-unit TrimmerPath.Create
    /// overload does for its name.
    /// </summary>
    public static string CreateTrimmerPath(ProgramSlot programSlot)
    {
        return TrimmerPath.CreateBinaural(SystemPart.Vhi, programSlot, UnitName, null);
    }

    /// <summary>
    /// Matches on the name part alone, across any unit, slot or side. SingleOrDefault throws
    /// InvalidOperationException when more than one trimmer in the set has that name, so pass a set
    /// that is already narrowed down.
    /// </summary>
    public static TrimmerManager.Trimmer? TryGetTrimmer(
        IEnumerable<TrimmerManager.Trimmer> trimmers, 
        string trimmerName)
    {
        return trimmers.SingleOrDefault(trimmer => TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Name) == trimmerName);
    }

    /// <summary>
    /// Requires the name, the program slot's locator name and this unit. It also requires the side
    /// part to equal the enum name, but only when side is given. With side null, a Left and a Right
    /// trimmer of the same name both match and SingleOrDefault throws.
    /// </summary>
    public static TrimmerManager.Trimmer? TryGetTrimmer(
        IEnumerable<TrimmerManager.Trimmer> trimmers, 
        string trimmerName,
        ProgramSlot programSlot,
        StrictSide? side = null)
    {
        return 
            trimmers.SingleOrDefault(trimmer => 
                TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Name) == trimmerName &&
                TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.ProgramSlot) == programSlot.ToLocatorName() &&
                TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Unit) == UnitName &&
                (!side.HasValue || TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Side) == side.Value.ToString()));
    }

    /// <summary>
    /// Returns true only when the first trimmer returned is writable. A null or empty result gives
    /// false.
    /// </summary>
    public static bool IsPediatricDirectionalitySupported(
        StrictSide side,
        TrimmerManager.ITrimmerManager trimmerManager,
        string sessionId)
    {
        var trimmers = GetPediatricDirectionalityTrimmers(side, trimmerManager, sessionId);

        return trimmers is not null && trimmers.Length != 0 && !trimmers[0].IsReadOnly;
    }

    /// <summary>
    /// Returns true when the first trimmer offers more than one possible value, whether or not it
    /// is read-only.
    /// </summary>
    public static bool IsPediatricDirectionalityChangeable(
        StrictSide side,
        TrimmerManager.ITrimmerManager trimmerManager,
        string sessionId)
    {
        var trimmers = GetPediatricDirectionalityTrimmers(side, trimmerManager, sessionId);

        return trimmers is not null && trimmers.Length != 0 && trimmers[0].PossibleValues.Length > 1;
    }

    /// <summary>
    /// Tests only the first trimmer, with the culture-sensitive StartsWith(string). For example, a
    /// value of AdaptiveDirX gives true and Omni gives false.
    /// </summary>
    public static bool IsPediatricDirectionalityAdaptive(
        StrictSide side,
        TrimmerManager.ITrimmerManager trimmerManager,
        string sessionId)
    {
        var trimmers = GetPediatricDirectionalityTrimmers(side, trimmerManager, sessionId);

        return trimmers is not null && trimmers.Length != 0 && trimmers[0].Value.StartsWith("AdaptiveDir"); 
    }

    /// <summary>
    /// Returns true when the value is On or when the trimmer is writable, so a writable trimmer set
    /// to any value counts. For example, Off and writable gives true, while Off and read-only gives
    /// false. IsNoiseReductionOn drops the writable case.
    /// </summary>
    public static bool IsNoiseReductionActive(string sessionId, TrimmerManager.ITrimmerManager trimmerManager)
    {
        var trimmerPath = TrimmerPath.Create(SystemPart.Vhi, null, ProgramSlot.ActiveProgram, UnitName, NoiseManagementTrimmerName);

        // QueryTrimmerPaths first turns the pattern into concrete paths. GetTrimmers then loads
        // them, and only the first result is inspected.
        var paths = trimmerManager.QueryTrimmerPaths(sessionId, trimmerPath);
        var trimmers = trimmerManager.GetTrimmers(sessionId, paths);
        
        return trimmers != null && trimmers.Length != 0 && (trimmers[0].Value == NoiseSuppressionManagementValue.On.ToString() || !trimmers[0].IsReadOnly);
    }

    /// <summary>
    /// This is the strict check: only the value On counts, compared with the enum's name string,
    /// and writability is ignored.
    /// </summary>
    public static bool IsNoiseReductionOn(string sessionId, TrimmerManager.ITrimmerManager trimmerManager)
    {
        var trimmerPath = TrimmerPath.Create(SystemPart.Vhi, null, ProgramSlot.ActiveProgram, UnitName, NoiseManagementTrimmerName);

        var paths = trimmerManager.QueryTrimmerPaths(sessionId, trimmerPath);
        var trimmers = trimmerManager.GetTrimmers(sessionId, paths);

        return trimmers != null && trimmers.Length != 0 && trimmers[0].Value == NoiseSuppressionManagementValue.On.ToString();
    }

    /// <summary>
    /// This is the shared query for the three pediatric checks. It asks for the side-specific PFM
    /// beam former pattern trimmer of the active program, on the Hi system part rather than Vhi.
    /// The result may be null or empty, and every caller tests for both.
    /// </summary>
    private static TrimmerManager.Trimmer[] GetPediatricDirectionalityTrimmers(
        StrictSide side,
        TrimmerManager.ITrimmerManager trimmerManager,
        string sessionId)
    {
        var trimmerPath = TrimmerPath.Create(
            SystemPart.Hi, 
            side, 
            ProgramSlot.ActiveProgram, 
            UnitName, 
            SideableBeamFormerPatternPFMTrimmerName);

        var paths = trimmerManager.QueryTrimmerPaths(sessionId, trimmerPath);

        return trimmerManager.GetTrimmers(sessionId, paths);
    }
}
