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
        REAR
    }
}
