/*
 * Detection states. Aborted takes the implicit value 2, just before the explicit values 3 and 4.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumDetectionManager;

[DataContract]
public enum MediumDetectStatus
{
    [EnumMember]
    Started,
    [EnumMember]
    Completed,
    Aborted,
    MediumInStandby = 3,
    SearchingForMedium = 4
}
