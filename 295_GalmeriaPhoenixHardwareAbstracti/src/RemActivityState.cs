/*
 * Activity progress reports sent through RemActivityStatusChanged, together with the status and
 * type enums they use. The progress data is per side, and each side holds a RemData snapshot. In
 * both enums, only members marked [EnumMember] belong to the data contract, so only those values
 * can be sent across WCF. The unmarked members are usable only in-process.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

using System.Runtime.Serialization;

[DataContract]
public class RemActivityState
{
    /// <summary>
    /// This is the same Sideable&lt;RemData&gt; shape that
    /// RemCalibrationExtensions.ToSideableRemData produces from a calibration.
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
    /// <summary>
    /// Error is given 204, which comes after the 200 to 203 block further down, so no value
    /// collides.
    /// </summary>
    [EnumMember] Error = 204,
    /// <summary>
    /// Aborted to Stopped continue from RemActivityStopped (4) as 5 to 10. They carry no
    /// [EnumMember], so DataContractSerializer cannot send them.
    /// </summary>
    Aborted = 5,
    Active = 6,
    Completed = 7,
    NotActive = 8,
    Running = 9,
    Stopped = 10,
    // Names 214's AutoFit half uses.
    [EnumMember] TimedOut = 200, [EnumMember] Done = 201, [EnumMember] Interrupted = 202, [EnumMember] NotStarted = 203,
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
    ProbeGuideMeasurement,
    /// <summary>
    /// The unmarked entries from 7 onward are not part of the data contract.
    /// </summary>
    Advanced = 7,
    Aided = 8,
    CustomMeasurement = 9,
    EqualizerAlignment = 10,
    GetTarget = 11,
    Ig90Confirmation = 12,
    NoiseMapping = 13,
    /// <summary>
    /// Alias of ProbeGuideMeasurement, value 6. No member takes 14, because Quick is set explicitly
    /// to 15.
    /// </summary>
    ProbeGuide = ProbeGuideMeasurement,
    Quick = 15,
    Reference = 16,
    SpeechIntelligibilityIndex = 17,
    SpeechMapping = 18,
    TargetIg90 = 19,
    TargetInsertionGain = 20,
    TargetResponse = 21,
    TubeCalibration = 22,
    // Names 214's AutoFit half uses.
    [EnumMember] GAIN_MEASUREMENT = 200, [EnumMember] GAIN_MEASUREMENT_OVER_SHOOT = 201, [EnumMember] ReferenceMicrophoneCalibration = 202, [EnumMember] ierSimSpeechMapping = 203, [EnumMember] Recd = 204, [EnumMember] Calibrate = 205, [EnumMember] Measurement = 206, [EnumMember] UnAidedMeasurement = 207, [EnumMember] AutoAidedMeasurement = 208, [EnumMember] ManualAidedMeasurement = 209, [EnumMember] Test = 210, [EnumMember] SpeechMappingWithRem = 211,
}
