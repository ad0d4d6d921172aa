namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    /// <summary>
    /// Outcome passed to DeviceErrorOccurred. ErrorDetails holds free text alongside Value.
    /// </summary>
    public class ExecutionResult
    {
        public ExecutionResultValue Value { get; set; }
        public string ErrorDetails { get; set; }
    }
    
    /// <summary>
    /// Only Undefined has an explicit number and the rest count up from it, so inserting or
    /// reordering members changes the values on the wire.
    /// </summary>
    public enum ExecutionResultValue
    {
        /// <summary>
        /// Zero is the default of an unset field, so an unset result reads as Undefined, not
        /// Success.
        /// </summary>
        Undefined = 0,
        Success,
        FormatException,
        ArgumentNullException,
        ArgumentException,
        ConnectionUnavailable,
        IncompatibleVersion,
        MaxTMSPL,
        MultipleConnection,
        NetworkError,
        NoRefMic,
        Overdrive,
        SocketUnavailable,
        Uncalibrated,
        Unequalized,
        UnknownException,
        Timeout,
        InvalidTargetWasGiven,
        MissingDataFromFittingSoftware,
        NoThresholds,
        NoTargetsForStimulus,
        NoTargetsForLevel,
        NALNL2MissingThresholdAC,
        NALNL2MissingThresholdBC,
        NoFittingFormula,
        Cancelled,
        SystemBusy,
        InvalidBinauralEqualization,
        Unauthorized
    }
}
