using System.Numerics;
using System.Runtime.Serialization;

namespace Syrora.MpHal.DeviceSimulationEngine
{
    /// <summary>
    /// Front-end input channel settings; the jagged arrays hold one row per microphone port.
    /// </summary>
    [DataContract]
    public class FrontEndSettings : Settings
    {
        /// <summary>
        /// generation property is inherited from the base class, which is used to specify environment (coefficient) version.
        /// </summary>

        /// <summary>
        /// MDSIv2 Programmable gain.
        /// Two settings (one for each microphone port).
        /// A gain response is defined by 17 gain values, one for each 2-step from 0 to 32 dB in for a frequency independent 
        /// gain model, or one for each relevant frequency with linear interpolation for a frequency dependent gain model.
        /// </summary>
        [DataMember]
        public double[][] ProgrammableGainAmplifierResponse{ get; set; }

        /// <summary>
        /// MDSIv2 low pass filter
        /// Measured at 44.1 kHz. The input channel can be viewed as a Z1 LP filter with a cutoff frequency of ca. 10-20k in addition 
        /// to appropriate scaling. The measured responses will then be generally be modeled as a distributed filter-bank, 
        /// i.e. a specific filter for a given setting across various operating points ("microphones"/temperatures, battery-voltages, fw). 
        /// The low-pass filter is assumed to be digital (based on clock-dependent charge-injection). 
        /// Two settings (one for each microphone port).
        /// </summary>
        [DataMember]
        public double[][] InputChannelLowPassResponse{ get; set; }

        /// <summary>
        /// MDSIv2 DC cut
        /// </summary>
        [DataMember]
        public double[][] InputChannelDigitalDCCutResponse { get; set; }
  
        /// <summary>
        /// AD convert sensitivity in dBFS/dBV.Two settings (one for each microphone port.
        /// </summary>
        [DataMember]
        public double[] AnalogToDigitalConverterSensitivity { get; set; }

        /// <summary>
        /// Common frequency specification, to which the response is sampled
        /// </summary>
        [DataMember]
        public double[] StandardSpecificationFrequencies { get; set; }

        /// <summary>
        /// Level at which the input AGC starts attacking.
        /// </summary>
        [DataMember]
        public double InputAgcAttackLevel { get; set; }
        
        /// <summary>
        /// Setting to true if slow IAGC is enabled, otherwise fast IAGC
        /// </summary>
        [DataMember]
        public bool SlowIagcEnable { get; set; }

        /// <summary>
        /// The limit for the slow IAGC gain setting, in dB.
        /// </summary>
        [DataMember]
        public double SlowGainLimit { get; set; }
  
	}
}
