/*
 * Pairs each of the two double maxima, MaxF1 and MaxF2, with an integer frequency member, so four
 * values are serialized in all.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.LegacyRemoteControlManager;

[DataContract]
public class FeedbackPathsDescriptor
{
    [DataMember]
    public double MaxF1 { get; set; }

    [DataMember]
    public int MaxF1Frequency { get; set; }

    [DataMember]
    public double MaxF2 { get; set; }

    [DataMember]
    public int MaxF2Frequency { get; set; }
}
