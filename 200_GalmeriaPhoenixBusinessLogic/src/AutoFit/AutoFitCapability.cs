namespace Galmeria.Phoenix.BusinessLogic.AutoFit
{
    /// <summary>
    /// The two values for the AutoFit capabilities.
    /// </summary>
    public enum AutoFitCapabilityValue
    {
        /// <summary>
        /// Not used or defined (no XML tag)
        /// </summary>
        Undefined = 0x00,

        /// <summary>
        /// Specific capability supports AutoFit.
        /// </summary>
        Supported = 0x01,

        /// <summary>
        /// AutoFit capability not supported.
        /// </summary>
        NotSupported = 0x02,
        // Names 214's AutoFit half uses.
        NotAvailable = 200, Available = 201,
        // The on/off state 174's AutoFit instructions read (own values)
        On = 202, Off = 203,
        // 179's AidedManual: a capability the instrument does not support
        Unsupported = NotSupported,
    }

    /// <summary>
    /// The available service capabilities that the AutoFit service providers supports.
    /// </summary>
    public enum AutoFitCapability
    {
        /// <summary>
        /// The ability for the service provider to control the 18G/25mm tests (Max SPL)
        /// </summary>
        MaxSPL = 0x00,

        /// <summary>
        /// The ability to provide fitting data for MPO measurements.
        /// </summary>
        MPOMeasurement = 0x01,

        /// <summary>
        /// The ability to simultaneous perform binaural test box gain measurements.
        /// </summary>
        TestBoxSimultaneousBinauralMeasurement = 0x02,

        /// <summary>
        /// The ability to remotely start a verification module, for instance if the service provider is an
        /// external measurement device.
        /// </summary>
        ExternalRemModuleLaunch = 0x03,

        /// <summary>
        /// The ability to apply a specific target curve.
        /// </summary>
        SetTargetCurve = 0x04,

        /// <summary>
        /// Indicates that the service provider is capable of guiding the probe placement as part of the AutoFit
        /// procedure. If so, a probe guide strategy must be provided.
        /// </summary>
        ProbeGuide = 0x05,
        // Names 214's AutoFit half uses.
        RemEnabled = 200, RposeEnabled = 201, RecdEnabled = 202, RECDMeasurement = 203, CalibrationMeasurement = 204, MpoEnabled = 205,
        // 174's aided measurement: both sides measured on the test box at once (alias); the audiometric signal generator (own value)
        TwoSimultaneousMeasurements = TestBoxSimultaneousBinauralMeasurement, AudiometricSignalGenerator = 206,
        // The capability whose on/off state 174's AutoFit instructions show the max SPL under (own value)
        IceAutomat = 207,
        // 179's AutoFit view models: the REM module's max SPL limit (AutoFitViewModel on a max sound level exceeded), the probe guide
        // (AutoFitStepUnaided: IsProbeGuideAvailable), the aided MPO measurement (AidedManual)
        IsRemDeliveredMaxSplLimitSupported = MaxSPL, ManualProbeMove = ProbeGuide, AidedMpoMeasurement = MPOMeasurement,
        // 179's AidedAutomatic refreshes the max SPL instruction on it (174's AutoFitInstructionProvider reads that label's state from IceAutomat)
        MaximumSplVerification = IceAutomat,
    }
}
