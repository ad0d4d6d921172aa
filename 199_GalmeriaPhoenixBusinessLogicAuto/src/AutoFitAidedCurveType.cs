namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine
{
    public enum AutoFitAidedCurveType
    {
        /// <summary>
        /// Undefined is the default value, so a curve that never had its type set reads as
        /// Undefined.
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
        Unaided
    }
}
