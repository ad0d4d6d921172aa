namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

using System.Runtime.Serialization;

/// <summary>
/// Carries per-side progress data alongside the activity status.
/// </summary>
[DataContract]
public class RemActivityState
{
    /// <summary>
    /// Sideable, so either side may be null when only one ear is measured.
    /// </summary>
    [DataMember]
    public Sideable<RemData> ActivityProgressData { get; set; }
    [DataMember]
    public RemActivityStatus ActivityStatus { get;set; }
    [DataMember]
    public RemActivityType ActivityType { get; set; }
}

[DataContract]
public enum RemActivityStatus
{
    [EnumMember]
    RemActivityInProgress,

    [EnumMember]
    RemActivitySucceeded,

    [EnumMember]
    RemActivityFailed,

    [EnumMember]
    RemActivitySkipped,

    [EnumMember]
    RemActivityStopped,
    Error = RemActivityFailed
}

[DataContract]
public enum RemActivityType
{
    [EnumMember]
    Calibration,

    [EnumMember]
    Equalization,

    [EnumMember]
    UnaidedGain,

    [EnumMember]
    AidedGain,

    [EnumMember]
    AidedResponse,

    [EnumMember]
    CustomCommunication,

    [EnumMember]
    ProbeGuideMeasurement
}
