/*
 * Summarizes online feedback as a Mean, a Max and an integer MaxFrequency.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.LegacyRemoteControlManager;

[DataContract]
public class OnlineFeedbackManagerDescriptor
{
    [DataMember]
    public double Mean { get; set; }

    [DataMember]
    public double Max { get; set; }

    [DataMember]
    public int MaxFrequency { get; set; }
}
