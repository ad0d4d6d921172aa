/*
 * Error reports sent through ErrorOccurred, made of a category and a message. Categories 0 to 11
 * are marked [EnumMember] and form the data contract. Values 12 to 27 carry no [EnumMember], so
 * DataContractSerializer cannot send them, and they serve only in-process.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

using System.Runtime.Serialization;

[DataContract]
public class RemErrorDescriptor
{
    [DataMember]
    public RemErrorCategory Category { get; set; }
    [DataMember]
    public string Message { get; set; }
}

[DataContract]
public enum RemErrorCategory
{
    [EnumMember]
    CalibrationInvalid,

    [EnumMember]
    CalibrationWarning,

    [EnumMember]
    ConfigurationError,

    [EnumMember]
    HardwareIssue,

    [EnumMember]
    InformationOnly,

    [EnumMember]
    InvalidData,

    /// <summary>
    /// Value 6. MaxOutputLevelExceeded below is an alias that shares this value.
    /// </summary>
    [EnumMember]
    MaximumLevelExceeded,

    [EnumMember]
    MeasurementAborted,

    [EnumMember]
    MeasurementInvalid,

    [EnumMember]
    MeasurementWarning,

    [EnumMember]
    RecoverableConnectionLoss,

    [EnumMember]
    Other,
    /// <summary>
    /// Numbering continues after Other (11), so this block spans 12 to 27.
    /// </summary>
    BadCableConfigNSPMeas = 12,
    BadReference = 13,
    EmptyResultError = 14,
    ExternalSpeakerNotConnectedError = 15,
    GetTarget_NoCalibrationAvailable = 16,
    ModuleBusy = 17,
    NSP_ServiceErrorBuzzToneError = 18,
    NSP_ServiceErrorNoToneError = 19,
    NSP_SystemNotCalibratedError = 20,
    NotEnoughTimeForRecordingError = 21,
    PrecheckFailed = 22,
    SystemError = 23,
    TargetLimitError = 24,
    TransducerError = 25,
    TubeCalibration_NotPlugged = 26,
    UnableToStartNSPMeas = 27,
    // Names 214's AutoFit half uses.
    MaxOutputLevelExceeded = MaximumLevelExceeded,
}
