namespace Galmeria.Phoenix.BusinessLogic.ReprescribeEngine
{
    /// <summary>
    /// List of settings that cannot be transfered and should only be retained.
    /// </summary>
    internal enum RetainGeneral
    {
        /// <summary>
        /// Program-independent settings that are kept as they were, not transferred.
        /// </summary>
        AdaptationManager,
        LocalControls,
        Indicators,
        MemoryAndLearning,
        BinauralMasterControl,
        FeedbackLimit,
        PhoneSettings,
        AutoPhoneSettings,
        BinauralPairing,
        Tinnitus,
        FrequencyLowering,
        StartupDelay,
        ProgramLabels,
        REM,
        DAI,
        VolumeControl,
        CROS,
        EndUserSettings,
        ProgramInfo
    }

    /// <summary>
    /// List of settings that cannot be transfered and should only be retained.
    /// </summary>
    internal enum RetainProgram
    {
        /// <summary>
        /// Settings kept for each program rather than transferred; some names also appear in
        /// RetainGeneral, since they exist at both levels.
        /// </summary>
        TransientAndWindNoiseReductionControl,
        SpatialNoiseManagement,
        AntiFeedback,
        NoiseReductionAttenuation,
        AdaptiveDirectionality,
        Silencer,
        MicrophoneRelatedSettings,
        AutoPhoneSettings,
        Tinnitus,
        CompressionSpeed,
        DECS,
        FrequencyLowering,
        VolumeControl,
        CROS
    }
}
