/*
 * Describes an operation outcome as an ExecutionResultValue code plus optional ErrorDetails text;
 * DeviceErrorOccurred hands one to the callback along with the session id. The enum mixes
 * exception-style names, device conditions and upper-case device error names, and several names
 * are aliases sharing one number.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    public class ExecutionResult
    {
        public ExecutionResultValue Value { get; set; }
        public string ErrorDetails { get; set; }
    }
    
    public enum ExecutionResultValue
    {
        /// <summary>
        /// Undefined is 0, the default of an unset field, so a new ExecutionResult reads Undefined
        /// rather than Success.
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
        Unauthorized,
        /// <summary>
        /// ErrNetwork shares 9 with NetworkError, and NotCalibrated below shares 13 with
        /// Uncalibrated.
        /// </summary>
        ErrNetwork = NetworkError,
        /// <summary>
        /// ErrUnknown stands alone at 200; without explicit numbers the members that follow would
        /// continue from it.
        /// </summary>
        ErrUnknown = 200,
        NotCalibrated = Uncalibrated,
        /// <summary>
        /// Implicit numbering ends with Unauthorized at 28, so OperationFailed continues at 29; a
        /// member added among the implicit ones would push Unauthorized onto 29.
        /// </summary>
        OperationFailed = 29,
        SpeechmapMeasurementTimedOut = 30,
        NotConfigured = 31,
        Failure = 32,
        Fail = 33,
        BinauralEqualizationFailed = 34,
        CalculationFailure = 35,
        DeviceNotCalibrated = 36,
        FileNotExist = 37,
        InvalidPoint = 38,
        OldFirmware = 39,
        SpeechmapMeasurementInputsAreInvalid = 40,
        TargetCalculationInvalid = 41,
        ERR_DEVICE_BUSY = 42,
        ERR_INTERFACE = 43,
        ERR_BLUETOOTH = 44,
        ERR_PARAM = 45,
        ERR_VERIFICATION = 46,
        ERR_FILE = 47,
        ERR_FILE_ACCESS = 48,
        ERR_FILE_DISKFULL = 49,
        ERR_CLFS_2_2CC_INSTRUMENT = 50,
        ERR_CLFS_WRONG_COUPLING = 51,
        ERR_BOBII_CONTACT_LOST = 52,
        ERR_HARDWARE_FAILURE = 53,
        ERR_HARDWARE_OVERLOAD = 54,
        ERR_CLFS_LIGHT_OVERLOAD = 55,
        ERR_CLFS_NOISE_OVERLOAD = 56,
        ERR_CLFS_OUTPUT_OVERLOAD = 57,
        ERR_RECD_MIC_OVERLOAD = 58,
        ERR_RECD_REF_OVERLOAD = 59,
        ERR_HEADPHONE_MISSING = 60,
        ERR_TEST_TONE_TRIGGERED = 61,
        ERR_INSTRUMENT_NOT_COMPLIANT = 62
    }
}
