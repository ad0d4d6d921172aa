/*
 * Configuration view of an instrument, adding a serial number, control flags for push button and
 * wheels, volume control, autophone and CROS, plus automatic adaptation state.
 */
using System.Runtime.Serialization;

namespace EVTENO.GENIE.DTO
{
    [DataContract]
    public class HearingInstrumentConfiguration : HearingInstrumentBase
    {
        /// <summary>
        /// With no Name set on DataMember, the element name is serial_number exactly as written.
        /// </summary>
        [DataMember]
        public string serial_number { get; set; }

        [DataMember]
        public bool PushButton { get; set; }

        [DataMember]
        public bool ControlWheelDigital { get; set; }

        [DataMember]
        public bool ControlWheelWithStopPointsDigital { get; set; }

        [DataMember]
        public bool VolumeControlEnabled { get; set; }

        [DataMember]
        public bool AutophoneEnabled { get; set; }

        [DataMember]
        public bool HasCrosFitting { get; set; }

        [DataMember]
        public AutomaticAdaptation AutomaticAdaptation { get; set; }
    }
}
