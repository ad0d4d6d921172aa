/*
 * Settings passed to SetDeviceConfiguration: mode, rationale, stimulus and RECD source as enum
 * values, and a SetupConfiguration carrying the client and fitting details.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    [DataContract]
    public class DeviceConfiguration
    {
        [DataMember]
        public MeasurementMode MeasurementMode { get; set; }
        [DataMember]
        public RationaleId Rationale { get; set; }
        [DataMember]
        public StimulusId StimulusId { get; set; }
        [DataMember]
        public RECDSource RECDSource { get; set; }
        [DataMember]
        public SetupConfiguration SetupConfiguration { get; set; }
    }
}
