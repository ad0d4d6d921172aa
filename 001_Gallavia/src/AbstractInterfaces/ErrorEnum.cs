namespace Gallavia.Exceptions
{
    /// <summary>
    /// Error codes of the measurement server and of this library; ExceptionHelper maps them to and
    /// from the server's numeric codes.
    /// </summary>
    public enum ErrorEnum
    {
        UnknownException,
        Unauthorized,

        // Application error codes
        ApplicationException,
        Uncalibrated,
        Unequalized,
        SystemBusy,
        InvalidBinauralEqualization,
        ProbeguideAgeRestriction,
        Cancelled,
        NoRefMic,
        Overdrive,
        MaxTMSPL,
        BinauralImbalanceExceedsLimits,
        NoFittingFormula,
        NoThresholds,
        NoTargetsForStimulus,
        NoTargetsForLevel,
        NALNL2MissingThresholdAC,
        NALNL2MissingThresholdBC,

        // Server error codes
        ServerException,
        ConnectionUnavailable,
        IncompatibleVersion,
        ApplicationUnavailable,
        InvalidCommand,
        InvalidParamters
    }
}
