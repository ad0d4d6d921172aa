/*
 * Pairs an on/off flag with a tinnitus modulation type. Types 0 to 4 are implicit, Restore is
 * pinned at 255, and further types lie at 257 to 263 with gaps.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.LegacyRemoteControlManager;

[DataContract]
public enum TinnitusModulationType
{
    [EnumMember]
    Tranquil,

    [EnumMember]
    Mild,

    [EnumMember]
    Spirited,

    [EnumMember]
    Bustling,

    [EnumMember]
    Ocean,

    [EnumMember]
    Restore = 255,
    /// <summary>
    /// Values from here on lack EnumMember, so they fall outside the data contract.
    /// </summary>
    AlternatingMelody = 257,
    BandNoise = 258,
    ConstantTone = 259,
    PeriodicMelody = 262,
    PeriodicMelodyReverse = 263
}

[DataContract]
public class TinnitusModulationInfo
{
    [DataMember]
    public bool Enabled { get; set; }

    [DataMember]
    public TinnitusModulationType TinnitusModulationType { get; set; }
}
