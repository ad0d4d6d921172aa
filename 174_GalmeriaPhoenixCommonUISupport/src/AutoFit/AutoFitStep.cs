namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    /// <summary>
    /// Steps are listed in wizard order.
    /// </summary>
    public enum AutoFitStep
    {
        /// <summary>
        /// Setup is 0, the default value.
        /// </summary>
        Setup,
        Calibration,
        Unaided,
        Recd,
        Aided,
        Finish,
        // Own values (the enum is not iterated): the name part of the panels 179's AutoFitViewModel shows while navigating between
        // steps (not logged as a step change); no step (179 AutoFitGraphConfigurationFactory: the base configuration); the steps 179's
        // AutoFitStepNumberResolver numbers (insertion gain, on-ear and test-box speech mapping flows) and AidedAutomatic's rerecording step
        AutoFitNavigatingSteps = 6,
        None = 7,
        MeasureRerecording = 8,
        RealEarSoundPressureLevel = 9,
        ModifyFrequencyGain = 10,
        AidedMaximumOutputG80 = 11,
        AidedMaximumOutput90 = 12,
        IdentifyUserPreferences = 13,
        StimuliSequence = 14,
        // own values: the learning phases 179's fitting graph module registers graphs for, and the graph name parts 179's
        // AutoFit report view models print under
        AutoFitLearningPhase1Request = 15,
        AutoFitLearningPhase2Request = 16,
        AutoFitLearningPhase3Request = 17,
        AutoFitLearningPhase4Request = 18,
        UnaidedCondition = 19,
        AdjustmentType = 20,
        Displaying = 21,
        Speechmapping = 22
    }
}
