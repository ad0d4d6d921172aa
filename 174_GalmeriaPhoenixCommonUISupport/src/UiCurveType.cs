/*
 * Identifies the kinds of UI curves by numeric value. Explicit assignments break the counting,
 * because each implicit member takes the previous member's value plus one. As a result the values
 * 0 to 53 are filled out of declaration order, each used once, and from Thresholds at 54 the
 * members count up without gaps to InputOutput at 126.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    public enum UiCurveType
    {
        Undefined = 0,
        InstrumentResponse,
        InstrumentResponseMax,
        TargetResponse,
        FeedbackMarginMeasured,
        FeedbackMarginPredicted,
        /// <summary>
        /// FeedbackRiskMeasured takes 53, the top of the 0 to 53 block, so the member after it has
        /// to restate 6.
        /// </summary>
        FeedbackRiskMeasured = 53,
        PredictedFeedbackLimitOutline = 6,
        AidedSpectrum,
        UnaidedSpectrum,
        SpeechTarget,
        SpeechSimulated,
        MpoTarget,
        MpoSimulated,
        Input,
        Output,
        OutputMin,
        OutputMax,
        TinnitusSPLogram,
        TinnitusAudiologicalCurve,
        HtlNormal,
        HtlInternal,
        Mcl,
        Mcr,
        PreviousFeedbackMargin,
        AdjustableFeedbackLimits,
        SelectedFrequencyRange,
        UclInternal,
        /// <summary>
        /// Jumps to 38 after UclInternal at 26, which makes UclExternalPredicted 39.
        /// </summary>
        UclExternalMeasured = 38,
        UclExternalPredicted,
        /// <summary>
        /// Goes back to 27 to fill the gap: the AutoFit curves run from 27 to 32, and frequency
        /// lowering source and destination take 33 and 34.
        /// </summary>
        AutoFitCalibration = 27,
        AutoFitUnaidedMeasured,
        AutoFitAidedInitial,
        AutoFitAidedAutomatic,
        AutoFitAidedManual,
        AutoFitAided,
        FrequencyLoweringSource,
        FrequencyLoweringDestination,
        /// <summary>
        /// Takes 40 and 41 right after UclExternalPredicted at 39; a new member without a value
        /// added after 39 would get 40 and share it with this one.
        /// </summary>
        AidedSpectrumFrequencyLoweringOn = 40,
        AidedSpectrumFrequencyLoweringOff,
        /// <summary>
        /// Goes back to 35, so InSituAudiometryBoundsSafe is 36 and Ac is 37, which closes the gap
        /// below 38.
        /// </summary>
        InSituAudiometryBounds = 35, // Unsafe bounds resp. Initial HL values if InSituAudiometryBoundsSafe is not in use
        InSituAudiometryBoundsSafe,
        Ac,
        /// <summary>
        /// Starts the speech-level block at 42; the two banana curves sit at 51 and 52 while the
        /// others count from 43 to 50.
        /// </summary>
        InitialPercentile30 = 42,
        InitialSpeechBanana = 51,
        /// <summary>
        /// Restates 43 after InitialSpeechBanana's 51, so InitialPercentile99 is 44 and
        /// VerificationPercentile30 is 45.
        /// </summary>
        InitialLtass = 43,
        InitialPercentile99,
        VerificationPercentile30,
        VerificationSpeechBanana = 52,
        /// <summary>
        /// Restates 46 after VerificationSpeechBanana's 52, and the members from
        /// VerificationPercentile99 to ExternalMpoTarget then count from 47 to 50.
        /// </summary>
        VerificationLtass = 46,
        VerificationPercentile99,
        ExternalTarget,
        ExternalMpoMeasured,
        ExternalMpoTarget,
        /// <summary>
        /// The curve kinds the graph factories, highlight lists and converters of 174/179 name (each its own curve,
        /// from 54 on, after FeedbackRiskMeasured).
        /// </summary>
        Thresholds = 54,
        /// <summary>
        /// Counts on implicitly from Thresholds, so InSitu is 55 and Range is 56.
        /// </summary>
        InSitu,
        Range,
        Target,
        AidedSpl,
        TinnitusPattern,
        SpeechmappingVerificationLtass,
        FeedbackCurve,
        Highlight,
        Manual,
        AutoFit,
        OutputCurves,
        InSituAudiometryBoundsCurve,
        MainSignal,
        AidedSplFrequencyLoweringOff,
        Mpo,
        Ears,
        CFLCurve,
        FeedbackMarginZone,
        HFLCurve,
        HighlightedInstrumentResponse,
        AutoFitResponse,
        AutoFitRlxThresholds,
        ImpedanceResponse,
        Measured,
        TssResponse,
        LoopGain314,
        ReugRem,
        /// <summary>
        /// MCL is 82, a separate member from Mcl at 21, because enum names are case-sensitive.
        /// </summary>
        MCL,
        InSituAudiometryBoundsSafeCurve,
        SPL,
        UCL,
        SOFTSPL,
        SOFTspeech,
        INPUT,
        OUTPUT,
        MAXVGmpo,
        AidedAutomatic,
        AidedResponse,
        TinnitusMaximum,
        OptimalGainTarget,
        /// <summary>
        /// MCR is 95, distinct from Mcr at 22.
        /// </summary>
        MCR,
        UnaidedMeasurementCurve,
        CalibrationSignalsCurve,
        SpeechmappingVerificationLtassTarget,
        MpoSCurve,
        Ltass,
        MeasuredFrequencySpeechArea,
        SpeechTargetResponse,
        ClfsEarSimulatorAcDynamic2Ch,
        /// <summary>
        /// UclMeasured is 104, apart from UclExternalMeasured at 38.
        /// </summary>
        UclMeasured,
        UclPredicted,
        ProgrammedCurve,
        LtassCurve,
        SpeechCurve,
        NoiseCurve,
        ProgrammedCurveWithNoiseCurve,
        ProgrammedCurveWithoutNoise,
        UnAidedCurveWithNoiseCurve,
        UnAidedCurveWithoutNoise,
        SymmetryCurve,
        TargetCurve,
        TargetCurveWithPlusMinusTolerance,
        TargetCurveWithTolerance,
        Unknown,
        Noise,
        DefaultHighlightCurve,
        SelectedFrequencyRangeFitting,
        NahmMargins,
        ResponseMargins,
        // The UI curves of the fitting graph's data providers (179 HighlightedAreaCurveDataProvider, InputOutputCurvesDataProvider)
        HighlightedOutputAllowableStimuliLevelRange,
        HighlightedGainAllowableStimuliLevelRange,
        /// <summary>
        /// At 126 this is the highest value, so adding members after it leaves every earlier value
        /// unchanged.
        /// </summary>
        InputOutput
    }
}
