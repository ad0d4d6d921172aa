/*
 * Abstract base holding extra hearing instrument details, all kept as strings, shared by the
 * configuration and translation extended types. Being abstract, it is only created through a
 * subclass, and its DataMember properties are serialized as part of each subclass's contract.
 */
using System.Runtime.Serialization;

namespace EVTENO.GENIE.DTO.Extended
{
    [DataContract]
    public abstract class HearingInstrumentBaseExtended
    {
        [DataMember]
        public string BrandedProductModelVersion { get; set; }

        [DataMember]
        public string GainReduction { get; set; }

        [DataMember]
        public string HardwarePlatformConfiguration { get; set; }

        [DataMember]
        public string HardwarePlatformConfigurationVersion { get; set; }

        [DataMember]
        public string BatterySize { get; set; }

        [DataMember]
        public string AudiologicalStyle { get; set; }

        [DataMember]
        public string TopShellColor { get; set; }

        [DataMember]
        public string BaseShellColor { get; set; }

        [DataMember]
        public string Tubing { get; set; }
    }
}
