/*
 * Pairs a StimulusId with a display name; MeasurementStimulus lists these per mode.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    [DataContract]
    public class Stimulus
    {
        [DataMember]
        public StimulusId Id { get; set; }
        
        [DataMember]
        public string Name { get; set; }
    }
}
