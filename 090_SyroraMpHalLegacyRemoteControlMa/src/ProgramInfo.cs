/*
 * Describes the programs a device offers. Each ProgramInfo has an Id, a Label, Tinnitus and
 * Boostable flags, a ProgramCategory and a Version, and GetProgramInfoAsync returns an array of
 * them.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.LegacyRemoteControlManager;

[DataContract]
public enum ProgramCategory
{
    /// <summary>
    /// None is the zero value, so a Category that is never set reads as None.
    /// </summary>
    [EnumMember]
    None,

    [EnumMember]
    Default,

    [EnumMember]
    Restaurant,

    [EnumMember]
    Concert,

    [EnumMember]
    Car,

    [EnumMember]
    Outdoors,

    [EnumMember]
    Television,

    [EnumMember]
    UserDefined,

    [EnumMember]
    MixingStreamers,

    [EnumMember]
    TelecoilStreamer,

    [EnumMember]
    TelevisionStreamer,

    [EnumMember]
    GenericStreamer
}

[DataContract]
public class ProgramInfo
{
    [DataMember]
    public int Id { get; set; }

    [DataMember]
    public string Label { get; set; }

    [DataMember]
    public bool Tinnitus { get; set; }

    [DataMember]
    public bool Boostable { get; set; }

    [DataMember]
    public ProgramCategory Category { get; set; }

    [DataMember]
    public int Version { get; set; }
}
