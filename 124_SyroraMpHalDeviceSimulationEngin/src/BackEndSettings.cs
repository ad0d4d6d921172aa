using System.Numerics;
using System.Runtime.Serialization;

namespace Syrora.MpHal.DeviceSimulationEngine
{
    /// <summary>
    /// Back-end DAC and output-driver responses; every per-frequency array must line up with
    /// StandardSpecificationFrequencies.
    /// </summary>
    [DataContract]
    public class BackEndSettings : Settings
    {
        /// <summary>
        /// generation property is inherited from the base class, which is used to specify environment (coefficient) version.
        /// </summary>

        /// <summary>
        /// Common frequency specification (21 element vector) - 313 Hz, 469 Hz, 704 Hz, 1 KHz, ... , 8 kHz, 11.3 kHz), + 5.6 kHz.
        /// </summary>
        [DataMember]
        public double[] StandardSpecificationFrequencies { get; set; }

        /// <summary>
        /// Interpolation-filter of sample rate return-converter/DAC. Base on responses from line-drive and receiver+acoustics 
        /// combined with responses from flat acoustics within relevant span of frequencies.
        /// </summary>
        [DataMember]
        public double[] OutputChannelInterpolationFilterResponse  { get; set; }

        /// <summary>
        /// Digital DC cut filter in return-converter/DAC. 
        /// </summary>
        [DataMember]
        public double[] OutputChannelDigitalDCCutResponse{ get; set; }
 
        /// <summary>
        /// Gain boost in return-converter/DAC. 
        /// </summary>
        [DataMember]
        public double[] OutputChannelGainBoostResponse{ get; set; }

        /// <summary>
        /// DA converter sensitivity [dBFS/dBV]                   
        /// </summary> 
        [DataMember]
        public double[] DigitalToAnalogConverterSensitivity { get; set; }

        /// <summary>
        /// Output noise of the DA converter and output driver (without DAC) [dBr]
        /// </summary> 
        [DataMember]
        public double[]  DAConverterAndOutputDriverOutputNoise { get; set; }   
	}
}
