using System.Numerics;
using System.Runtime.Serialization;

namespace Syrora.MpHal.DeviceSimulationEngine
{
    /// <summary>
    /// Tinnitus generator; the sampling frequency sets its generation rate.
    /// </summary>
    [DataContract]
    public class DspTinnitusSignalGeneratorSettings: Settings
    {
        /// <summary>
        /// generation property is inherited from the base class, which is used to specify environment (coefficient) version.
        /// </summary>

        [DataMember]
        public double SamplingFrequency { get; set;}
        
        /// <summary>
        /// Bias applied to the tinnitus volume.
        /// </summary>
        [DataMember]
        public double TinnitusVolumeBias { get; set;}
    }
    
    /// <summary>
    /// Tinnitus shaping gains with the same alpha and mapping scheme as the gain path.
    /// </summary>
    [DataContract]
    public class DspTinnitusShapingSettings: Settings
    {
        /// <summary>
        /// generation property is inherited from the base class, which is used to specify environment (coefficient) version.
        /// </summary>

        [DataMember]
        public double[] TinnitusShapingGain { get; set; }
        
        /// <summary>
        /// alpha controlled indexed. 1dB steps
        /// </summary>
        [DataMember]
        public double[] GainpathAlpha { get; set; }

        /// <summary>
        /// sound control mappings
        /// </summary>
        [DataMember]
        public int[] GainpathMap { get; set; }
        
        /// <summary>
        /// control map
        /// </summary>
        [DataMember]
        public int[] CtrlpathMap { get; set; }
    }
}
