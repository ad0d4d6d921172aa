/*
 * Carries a device's battery Level, remaining LifeSpan and Threshold as three serialized integer
 * members.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.LegacyRemoteControlManager;

[DataContract]
public class BatteryInfo
{
    [DataMember]
    public int Level { get; set; }

    [DataMember]
    public int LifeSpan { get; set; }

    [DataMember]
    public int Threshold { get; set; }
}
