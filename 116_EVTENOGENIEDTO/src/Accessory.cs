/*
 * Serializable record pairing one accessory kind with a count of that kind.
 */
using System.Runtime.Serialization;

namespace EVTENO.GENIE.DTO
{
    [DataContract]
    public class Accessory
    {
        [DataMember]
        public AccessoryType AccessoryType { get; set; }

        [DataMember]
        public int Quantity { get; set; }
    }
}
