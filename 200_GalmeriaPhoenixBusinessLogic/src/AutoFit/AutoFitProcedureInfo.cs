namespace Galmeria.Phoenix.BusinessLogic.AutoFit
{
    /// <summary>
    /// Indicates whether a measurement has been initiated by Phoenix or based on an external source.
    /// Provided to methods that require this information from the AutoFit service provider.
    /// </summary>
    public enum AutoFitTargetSource
    {
        /// <summary>
        /// The target source is the manufacturer’s targets.
        /// </summary>
        Internal,
        /// <summary>
        /// The target source is from another or was set by another manufacturer.
        /// </summary>
        External,
        // Names 214's AutoFit half uses.
        Default = 200, Bundled = 201, Prescribed = 202, Rem = 203,
    }

    /// <summary>
    /// Provide the AutoFit procedure target, i.e. probe positioning target and verification procedure.
    /// </summary>
    public enum RemProcedure
    {
        /// <summary>
        /// Presentation of insertion gain procedure in SPL Level.
        /// </summary>
        InsertionGain,
        /// <summary>
        /// Presentation of insertion gain procedure with real speech procedure.
        /// </summary>
        Speechmapping,
        // Names other callers use
        AutoFit,
        // Names 214's AutoFit half uses.
        SpeechMapping = Speechmapping, EarmoldGainAdjustment = 200, RemSetting = 201, VerificationSystem = 202, Reag = 204, DefaultReag = 205, REMDirect = 206, REMInSitu = 208,
        // The procedures 174's AutoFit configurators and graph names tell apart (own values).
        HIS = 209, Real = 210, Loudness = 211,
        // The procedures 179's AutoFit module / AutoFit launch tell apart (own values): RECD, RECD in web fitting, performance.
        RECD = 212, WebfittingRecd = 213, Performance = 214,
        // 179's AidedAutomatic gives EsmLive the speech mapping help topic (the speech mapping procedure)
        EsmLive = Speechmapping,
        // The AutoFit report's procedure 179's PdfTaskGeneratorBase asks the print results for (the insertion-gain goal; FastDataViewReport asks InsertionGain for the same report).
        AutofitGoal = InsertionGain,
        // the procedures 174's AutoFit curve types and 179's AutoFit graphs/steps tell apart (own values).
        SMR = 215, FREMPlusSpeechmapping = 216,
        RealEarAided = 217, RealEarAidedNoSound = 218, Bilateral = 219, UnGuided = 220, AidedCondition = 221, Fit = 222, Estimation = 223,
    }
}
