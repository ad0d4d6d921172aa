namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Enumeration of all spectrums, that may be used for program autofit.
    /// </summary>
    public enum AutoFitSpectrumType
    {
        /// <summary>
        /// Input spectrum.
        /// </summary>
        Input = 0,

        /// <summary>
        /// Output spectrum.
        /// </summary>
        Output = 1,

        /// <summary>
        /// Insertion Gain spectrum.
        /// </summary>
        InsertionGain = 2,

        /// <summary>
        /// TargetOutput spectrum.
        /// </summary>
        TargetOutput = 3,

        /// <summary>
        /// TargetInsertionGain spectrum.
        /// </summary>
        TargetInsertionGain = 4,

        /// <summary>
        /// The 30th percentile level of speech
        /// </summary>
        Percentile30 = 5,

        /// <summary>
        /// The 99th percentile level of speech
        /// </summary>
        Percentile99 = 6,
    
        /// <summary>
        /// Values are explicit so that new entries can be appended without shifting existing ones.
        /// </summary>
        Ac = 7,

        /// <summary>
        /// The uncomfortable listening level
        /// </summary>
        Ucl = 8,
        // Names other callers use
        RealTimeOutput,
        RealEarAidedGain,
        Rem,
        REAG,
        REAR,
        // Names 214's AutoFit half uses.
        Insertion = InsertionGain, AssessmentSoft = Percentile30, AssessmentLoud = Percentile99, AssessmentNormal = 200, Htl = 201, AidedRealEarSummationCurve = 202, RemoteFirFit = 203, RemoteTarget = 204, SoundIntensityIndex = 205, recdCurve = 206, iterativeCorrections = 207, measurement = 208, target = 209, Target = 210, Measured = 211,
    }
}
