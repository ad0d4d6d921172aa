using System.Numerics;
using System.Runtime.Serialization;

namespace Syrora.MpHal.DeviceSimulationEngine
{
    /// <summary>
    /// Analysis filter bank settings; must match the paired synthesis settings in channel count,
    /// FFT size and sampling frequency.
    /// </summary>
    [DataContract]
    public class DspAnalysisSettings: Settings
    {
        /// <summary>
        /// coefficients for the prototype analysis filter (float Q2.30, FIR)
        /// </summary>
        [DataMember]
        public double[] FilterbankPrototypefilterAnalysis { get; set; }
        /// <summary>
        /// analysis filterbank delay
        /// </summary>
        [DataMember]
        public double FilterbankDelayAnalysis { get; set; }
        /// <summary>
        /// number of channels inthe filterbank
        /// </summary>
        [DataMember]
        public int FilterbankNumchan { get; set; }
        /// <summary>
        /// fft size of filterbank
        /// </summary>
        [DataMember]
        public int FilterbankFftsize { get; set; }
        /// <summary>
        /// downsampling ratio of the PDM   
        /// </summary>
        [DataMember]
        public double FilterbankDownsampling { get; set; }
        /// <summary>
        /// sampling frequency of the filterbank PCM domain
        /// </summary>
        [DataMember]
        public double SamplingFrequency { get; set; }
    }

    /// <summary>
    /// Synthesis side of the filter bank; its shared fields should mirror DspAnalysisSettings.
    /// </summary>
    [DataContract]
    public class DspSynthesisSettings: Settings
    {
        /// <summary>
        /// coefficients for the prototype synthesis filter (float Q2.30, FIR)
        /// </summary>
        [DataMember]
        public double[] FilterbankPrototypefilterSynthesis { get; set; }
        
        /// <summary>
        /// synthesis filterbank delay
        /// </summary>
        [DataMember]
        public double FilterbankDelaySynthesis { get; set; }
        
        /// <summary>
        /// number of channels inthe filterbank
        /// </summary>
        [DataMember]
        public int FilterbankNumchan { get; set; }
        
        /// <summary>
        /// fft size of filterbank
        /// </summary>
        [DataMember]
        public int FilterbankFftsize { get; set; }
        
        /// <summary>
        /// downsampling ratio of the PDM   
        /// </summary>
        [DataMember]
        public double FilterbankDownsampling { get; set; }
        
        /// <summary>
        /// sampling frequency of the filterbank PCM domain
        /// </summary>
        [DataMember]
        public double SamplingFrequency { get; set; }
        
        /// <summary>
        /// DAC delay correction
        /// </summary>
        [DataMember]
        public double DdcMultiplier { get; set; }
    }
}
