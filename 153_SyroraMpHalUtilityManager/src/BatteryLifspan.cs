/*
 * Serializable data contract pairing a battery lifespan value with its threshold.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.UtilityManager;

[DataContract]
public class BatteryLifspan
{
    [DataMember]
    public int Lifespan { get; set; }

    [DataMember]
    public int LifespanThreshold { get; set; }
}
