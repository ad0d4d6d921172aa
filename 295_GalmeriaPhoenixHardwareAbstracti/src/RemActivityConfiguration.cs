/*
 * Settings for starting one REM activity: sides, type, signal, input level, curve index and
 * duration. It is passed to IRemSystemManager.StartRemActivity.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

using System.Runtime.Serialization;

[DataContract]
public class RemActivityConfiguration
{
    [DataMember]
    public IEnumerable<StrictSide> ActivitySide { get; set; }

    [DataMember]
    public RemActivityType ActivityType { get; set; }

    /// <summary>
    /// Has no [DataMember], so it is not serialized. On the receiving side it stays at its default,
    /// RealEar (0).
    /// </summary>
    public MeasurementEnvironment MeasurementEnvironment { get; set; }

    [DataMember]
    public int InputLevel { get; set; }

    [DataMember]
    public int MeasurementCurveIndex { get; set; }

    [DataMember]
    public SignalType SignalType { get; set; }

    [DataMember]
    public int Duration { get; set; }
}

/// <summary>
/// Soft to Loud take 2 to 5. Normal is 202, placed after Default (200) and Low (201).
/// </summary>
public enum VocalEffort
{
    Undefined,
    None,
    Soft,
    Moderate,
    Raised,
    Loud,
    Normal = 202,
    // Names 214's AutoFit half uses.
    Default = 200, Low = 201,
}
