namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

using System.Runtime.Serialization;

/// <summary>
/// Error report sent through ErrorOccurred; Category drives handling and Message is for display.
/// </summary>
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

    [EnumMember]
    MaximumLevelExceeded,

    [EnumMember]
    MeasurementAborted,

    [EnumMember]
    MeasurementInvalid,

    [EnumMember]
    MeasurementWarning,

    /// <summary>
    /// The only category whose name marks the connection as recoverable.
    /// </summary>
    [EnumMember]
    RecoverableConnectionLoss,

    [EnumMember]
    Other
}
