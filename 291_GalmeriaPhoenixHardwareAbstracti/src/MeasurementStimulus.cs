/*
 * Stimuli available in one MeasurementMode; GetMeasurementStimuli returns an array of these.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    [DataContract]
    public class MeasurementStimulus
    {
        [DataMember]
        public MeasurementMode MeasurementMode { get; set; }
        [DataMember]
        public Stimulus[] Stimuli { get; set; }
    }
}
