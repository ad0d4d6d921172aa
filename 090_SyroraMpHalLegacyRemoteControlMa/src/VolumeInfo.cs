/*
 * A volume reading: the level, a mute flag and which source (main, streaming or tinnitus) it
 * belongs to.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.LegacyRemoteControlManager;

[DataContract]
public enum VolumeSource
{
    [EnumMember]
    Main,

    [EnumMember]
    Streaming,

    [EnumMember]
    Tinnitus
}

[DataContract]
public class VolumeInfo
{
    [DataMember]
    public int Volume { get; set; }

    [DataMember]
    public bool Muted { get; set; }

    [DataMember]
    public VolumeSource Source { get; set; }
}
