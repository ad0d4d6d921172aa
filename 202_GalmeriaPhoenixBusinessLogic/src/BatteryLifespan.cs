/*
 * Holds a battery lifespan and its threshold as data-contract members with no explicit Order; Copy
 * builds a new instance with both integers.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic;

[DataContract]
public class BatteryLifespan
{
    [DataMember]
    public int Lifespan { get; set; }

    [DataMember]
    public int LifespanThreshold { get; set; }

    public BatteryLifespan Copy()
    {
        return new BatteryLifespan
        {
            Lifespan = Lifespan,
            LifespanThreshold = LifespanThreshold,
        };
    }
}
