/*
 * Lists the kinds of curve an AutoFitCurve can carry: members take implicit values in order,
 * followed by aliases and explicitly numbered members.
 */
namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine
{
    public enum AutoFitAidedCurveType
    {
        /// <summary>
        /// Values here are implicit, running from Undefined at 0 to Unaided at 22, so inserting or
        /// moving a member shifts every later one.
        /// </summary>
        Undefined,
        InitialMeasurement,
        ManualMeasurement,
        AutomaticMeasurement,
        InitialLtass,
        VerificationLtass,
        InitialPercentile30,
        VerificationPercentile30,
        InitialPercentile99,
        VerificationPercentile99,
        Target,
        RemTarget,
        // Names other callers use
        BeforeAdjustment,
        AfterAdjustment,
        Manual,
        SpeechmappingBeforeAdjustmentOutputList,
        RealTimeOutputList,
        AidedReagOutputList,
        SpeechmappingAfterAdjustmentOutputList,
        AdjustedRealTimeOutputList,
        AIdedReagAfterOutputList,
        RemTargets,
        Unaided,
        // Names callers use
        None = Undefined,
        /// <summary>
        /// Like None, this and PostTargetMatchingGain reuse existing values (12 and 13), so
        /// comparisons and switches cannot tell them from BeforeAdjustment and AfterAdjustment.
        /// </summary>
        PreTargetMatchingGain = BeforeAdjustment,
        PostTargetMatchingGain = AfterAdjustment,
        PreTargetMatchingPreampGain = 40,
        SpeechmappingOwn = 41,
        SpeechmappingVeryLoud = 42,
        SpeechmappingLoud = 43,
        SpeechmappingMedium = 44,
        SpeechmappingSoft = 45,
        SpeechmappingMpo = 46,
        // Names 214's AutoFit half uses.
        InsertionGain = 200, Response = 201,
    }
}
