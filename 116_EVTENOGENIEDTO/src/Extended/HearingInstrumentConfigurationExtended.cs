/*
 * Extended configuration of one instrument, adding hardware feature flags such as telecoil, LED,
 * dual microphone and the wireless variants to the inherited string details. It also carries
 * drawer orientation, physical side, and the companion serial number and software revision as
 * strings.
 */
using System.Runtime.Serialization;

namespace EVTENO.GENIE.DTO.Extended
{
    [DataContract]
    public class HearingInstrumentConfigurationExtended : HearingInstrumentBaseExtended
    {
        [DataMember]
        public bool PhoneCoil { get; set; }

        [DataMember]
        public bool AccelerationDetection { get; set; }

        [DataMember]
        public bool DAIFMConnector { get; set; }

        [DataMember]
        public bool DualMicrophone { get; set; }

        [DataMember]
        public bool LED { get; set; }

        [DataMember]
        public bool LEDbiColor { get; set; }

        [DataMember]
        public bool MagnetDetection { get; set; }

        [DataMember]
        public bool DoublePushButton { get; set; }

        [DataMember]
        public bool RemovableSpeaker { get; set; }

        [DataMember]
        public bool Telecoil { get; set; }

        [DataMember]
        public bool WirelessNL1 { get; set; }

        [DataMember]
        public bool WirelessNL4 { get; set; }

        [DataMember]
        public bool WirelessRF { get; set; }

        [DataMember]
        public string DrawerOrientation { get; set; }

        [DataMember]
        public string PhysicalSide { get; set; }

        /// <summary>
        /// With no Name set on DataMember, the property name is the element name, so renaming this
        /// or software_revision_string changes the serialized form and old elements would no longer
        /// be read into it.
        /// </summary>
        [DataMember]
        public string companion_serial_number { get; set; }

        [DataMember]
        public string software_revision_string { get; set; }
    }
}
