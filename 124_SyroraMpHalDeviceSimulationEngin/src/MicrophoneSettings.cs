using System.Numerics;
using System.Runtime.Serialization;

namespace Syrora.MpHal.DeviceSimulationEngine
{
    /// <summary>
    /// Microphone responses per port; arrays must align with StandardSpecificationFrequencies.
    /// </summary>
    [DataContract]
    public class MicrophoneSettings : Settings
    {
        /// <summary>
        /// generation property is inherited from the base class, which is used to specify environment (coefficient) version.
        /// </summary>

        /// <summary>
        /// Frequency shape of the amplitude response of the microphone normalized to zero dB at some frequency f1. Two settings 
        /// (one for each microphone port).
        /// </summary>
        [DataMember]
        public double[] MicrophoneSensitivityFront { get; set; }

        /// <summary>
        /// Frequency shape of the amplitude response of the microphone normalized to zero dB at some frequency f1. Two settings 
        /// (one for each microphone port).
        /// </summary>
        [DataMember]
        public double[] MicrophoneSensitivityRear { get; set; }

        /// <summary>
        /// normalization gain for front microphone, applied at frequency which is also used for normalization of microphone sensitivity
        /// </summary>
        [DataMember]
        public double MicrophoneNormalizationFront { get; set; }

        /// <summary>
        /// Normalization of the Microphone sensitivity to match the sample rate acoustic model. For example, at 44.1 kHz @ 1 kHz.
        /// </summary>
        [DataMember]
        public double MicrophoneNormalizationRear { get; set; }
        
        /// <summary>
        /// Common frequency specification, to which the response is sampled
        /// </summary>
        [DataMember]
        public double[] StandardSpecificationFrequencies { get; set; }
    }
}
