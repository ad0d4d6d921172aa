/*
 * Describes one available stimulus signal: its type, name, level and frequency ranges, plus
 * reference spectra. GetCSignals returns an array of these.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

using System.Runtime.Serialization;

public class RemSignalProperties
{
    public SignalType SignalType { get; set; }
    public string SignalName { get; set; }
    public int LevelSplMin { get; set; }
    public int LevelSplMax { get; set; }
    public int FrequencyMin { get; set; }
    public int FrequencyMax { get; set; }
    public Spectrum Input { get; set; }
    public int RMSValue { get; set; }
    public Spectrum Output { get; set; }
    public Spectrum InsertionGain { get; set; }
    public Spectrum Percentile1 { get; set; }
    public Spectrum Percentile2 { get; set; }
    public Spectrum Percentile3 { get; set; }
}

/// <summary>
/// Only the members marked [EnumMember] are part of the data contract.
/// </summary>
[DataContract]
public enum SignalType
{
    [EnumMember]
    PinkNoise,

    [EnumMember]
    ISTS,

    [EnumMember]
    None,

    [EnumMember]
    MPO,
    /// <summary>
    /// Value 204, kept clear of the 200 to 203 block.
    /// </summary>
    [EnumMember] Unknown = 204,
    /// <summary>
    /// Noise equals 0 and Mpo equals 3. MPO and Mpo differ only in case, so both compile as
    /// separate names for one value.
    /// </summary>
    Noise = PinkNoise,
    Mpo = MPO,
    /// <summary>
    /// Chirp and Tone take 4 and 5 and are not data-contract members.
    /// </summary>
    Chirp = 4,
    Tone = 5,
    // Names 214's AutoFit half uses.
    NONE = None, [EnumMember] SPEECH_LP1000MAX = 200, [EnumMember] Measurement = 201, [EnumMember] OnAid = 202, [EnumMember] SPEECH = 203,
}
