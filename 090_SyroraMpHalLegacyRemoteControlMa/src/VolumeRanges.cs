/*
 * Min and max pairs bound the main, streaming and tinnitus volumes, one pair per VolumeSource; the
 * class only stores them and checks no ordering.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.LegacyRemoteControlManager;

[DataContract]
public class VolumeRanges
{
    [DataMember]
    public int MinVolume { get; set; }

    [DataMember]
    public int MaxVolume { get; set; }

    [DataMember]
    public int StreamingMinVolume { get; set; }

    [DataMember]
    public int StreamingMaxVolume { get; set; }

    [DataMember]
    public int TinnitusMinVolume { get; set; }

    [DataMember]
    public int TinnitusMaxVolume { get; set; }
}
