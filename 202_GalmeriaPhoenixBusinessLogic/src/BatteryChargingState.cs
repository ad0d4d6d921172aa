/*
 * Holds two charging flags as a data contract, with Order fixing their serialized sequence; Copy
 * returns a new instance carrying both values.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic;

[DataContract]
public class BatteryChargingState
{
    [DataMember(Order = 10)]
    public bool IsCharging { get; set; }

    [DataMember(Order = 20)]
    public bool IsFullyCharged { get; set; }

    public BatteryChargingState Copy()
    {
        return new BatteryChargingState
        {
            IsCharging = IsCharging,
            IsFullyCharged = IsFullyCharged,
        };
    }
}
