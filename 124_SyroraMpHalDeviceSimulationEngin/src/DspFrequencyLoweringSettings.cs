/*
 * Frequency-lowering block settings: an enable flag, the filterbank FFT size, an integer map and
 * one scalar, all read and written by the data contract serializer.
 */
using System.Numerics;
using System.Runtime.Serialization;

namespace Syrora.MpHal.DeviceSimulationEngine
{
    [DataContract]
    public class DspFrequencyLoweringSettings : Settings
    { 
        /// <summary>
        /// FL enable flag
        /// </summary>
        [DataMember]
        public bool FlEnable { get; set; }
        
        /// <summary>
        /// filterbank fft size
        /// </summary>
        [DataMember]
        public int FilterbankFftsize { get; set; }
        
        /// <summary>
        /// Jagged array, so each inner map row may have its own length.
        /// </summary>
        [DataMember]
        public int[][] FlFTmap { get; set; }
        
        [DataMember]
        public double FlwFT { get; set; }
    }
}
