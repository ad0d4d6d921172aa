using System.Numerics;
using System.Runtime.Serialization;

namespace Syrora.MpHal.DeviceSimulationEngine
{
    /// <summary>
    /// Data structure to store listener, receiver and eardrum transfer function of a device
    /// </summary>
    [DataContract]
    public class InputAcousticsTransformationSettings : Settings
    {
        /// <summary>
        /// generation property is inherited from the base class, which is used to specify environment (coefficient) version.
        /// </summary>
        
        /// <summary>
        /// Effect of eardrum transfer function (ED), microphone location (FF or FB) and phone location (EAR) on front microphone signal
        /// </summary>
        [DataMember]
        public Complex[] MicrophoneLocationEffectFront { get; set; }

        /// <summary>
        /// Effect of eardrum transfer function (ED), microphone location (FF or FB) and phone location (EAR) on rear microphone signal
        /// </summary>
        [DataMember]
        public Complex[] MicrophoneLocationEffectRear { get; set; }

        
        /// <summary>
        /// Common frequency specification
        /// </summary>
        [DataMember]
        public double[] StandardSpecificationFrequencies { get; set; }
    }
}
