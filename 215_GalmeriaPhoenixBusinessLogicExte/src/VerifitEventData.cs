using System.Runtime.Serialization;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    /// <summary>
    /// Errors the measurement device reports (names from their callers: the device callback's converter and the views).
    /// </summary>
    [DataContract]
    public enum DeviceErrorType
    {
        [EnumMember] ActuatorError,
        [EnumMember] Busy,
        [EnumMember] BusyDevice,
        [EnumMember] DeviceConnectionFailed,
        [EnumMember] DeviceConnectionLost,
        [EnumMember] HardwareFailure,
        [EnumMember] HardwareOverload,
        [EnumMember] LightOverload,
        [EnumMember] MissingHeadphone,
        [EnumMember] NoiseOverload,
        [EnumMember] NotCompliant,
        [EnumMember] Old2cc2BoxDevice,
        [EnumMember] OutputOverload,
        [EnumMember] Param,
        [EnumMember] RECDMicOverload,
        [EnumMember] RECDReferenceOverload,
        [EnumMember] ResultSaveToFileDiskFull,
        [EnumMember] ResultSaveToFileFailed,
        [EnumMember] ResultSaveToFileNoPermission,
        [EnumMember] TestToneTriggered,
        [EnumMember] Unknown,
        [EnumMember] UnknownError,
        [EnumMember] VerificationFailed,
        [EnumMember] WrongCouplingDevice,
    }

    /// <summary>
    /// A device error, sent to the application as XML with the device-error event.
    /// </summary>
    [DataContract]
    public class DeviceErrorInfo
    {
        [DataMember]
        public DeviceErrorType DeviceErrorType { get; set; }

        [DataMember]
        public string DetailsMessage { get; set; }

        [DataMember]
        public bool CanRetry { get; set; }

        [DataMember]
        public bool CanContinue { get; set; }
    }

    /// <summary>
    /// The sides that are not calibrated for a measurement method, sent with the device-uncalibrated event.
    /// </summary>
    [DataContract]
    public class DeviceUncalibratedInfo
    {
        [DataMember]
        public MeasurementMethod MeasurementMethod { get; set; }

        [DataMember]
        public StrictSide[] UncalibratedSides { get; set; }
    }

    /// <summary>
    /// The curves a measurement updated for one input level and side, sent with the measurement-response event.
    /// </summary>
    [DataContract]
    public class MeasurementResponse
    {
        [DataMember]
        public string LevelKey { get; set; }

        [DataMember]
        public StrictSide Side { get; set; }

        [DataMember]
        public VerifitSpectrumType[] SpectrumTypes { get; set; }
    }
}
