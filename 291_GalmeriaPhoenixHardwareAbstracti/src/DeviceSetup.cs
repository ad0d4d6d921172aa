/*
 * Setup reported with each MeasurementFinished callback; mode, signal, rationale and system arrive
 * as free text, not enums, and Recd holds one RECD per side.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    [DataContract]
    public class DeviceSetup
    {
        [DataMember]
        public string Mode { get; set; }
        [DataMember]
        public string MeasurementSignal { get; set; }
        [DataMember]
        public string RemSystemRationale { get; set; }
        [DataMember]
        public string MeasurementSystem { get; set; }
        [DataMember]
        public Sideable<RECD> Recd { get; set; }
    }
}
