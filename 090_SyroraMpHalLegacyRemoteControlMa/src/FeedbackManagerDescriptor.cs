/*
 * Bundles online feedback figures and the maxima stored as MaxF1 and MaxF2 into one data contract,
 * nested inside version 8 hearing environment data.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.LegacyRemoteControlManager;

[DataContract]
public class FeedbackManagerDescriptor
{
    [DataMember]
    public OnlineFeedbackManagerDescriptor OnlineFeedbackManagerDescriptor { get; set; }

    [DataMember]
    public FeedbackPathsDescriptor FeedbackPathsDescriptor { get; set; }
}
