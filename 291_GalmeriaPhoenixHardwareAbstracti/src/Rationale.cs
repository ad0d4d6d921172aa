/*
 * Pairs a RationaleId with a display name; GetMeasurementRationales returns an array of these.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    [DataContract]
    public class Rationale
    {
        [DataMember]
        public RationaleId Id { get; set; }
        [DataMember]
        public string Name { get; set; }
    }
}
