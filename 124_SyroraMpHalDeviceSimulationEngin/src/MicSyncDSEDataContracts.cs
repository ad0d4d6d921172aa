using System.Collections.Generic;
using System.Runtime.Serialization;

#nullable enable

namespace Syrora.MpHal.DeviceSimulationEngine
{   
    /// <summary>
    /// MPO output-limiting settings; the bandwidth-reduction arrays are nullable and may be absent.
    /// </summary>
    [DataContract]
    public class DspMpoSettings: Settings
    {
        /// <summary>
        /// generation property is inherited from the base class, which is used to specify environment (coefficient) version.
        /// </summary>

        /// <summary>
        /// mpo settings
        /// </summary>
        [DataMember]
        public MpoSettings Mpo { get; set; }
       
        /// <summary>
        /// control path mapping matrix
        /// </summary>
        [DataMember]
        public int[] CtrlpathMap { get; set; }

        /// <summary>
        /// output correction values
        /// </summary>
        [DataMember]
        public IDictionary<string, double[]> CalibOutputCorrection { get; set; }

        /// <summary>
        /// safety mpo bandwidth reduction for each frequency band
        /// </summary>
        [DataMember]
        public double[]? SndEnhaAlphaBwReduction { get; set; }

        /// <summary>
        /// gain map for control path
        /// </summary>
        [DataMember]
        public int[] GainpathMap { get; set; }

        /// <summary>
        /// global safety mpo bandwidth reduction in dB
        /// </summary>
        [DataMember]
        public double[]? SndEnhaBandwidthReduction { get; set; }

        /// <summary>
        /// sound enhancement bandwidth reduction flag
        /// </summary>
        [DataMember]
        public bool SndEnhaBwReductionEnable { get; set; }
    }

    /// <summary>
    /// dsp mpo 1 bwr settings structure
    /// </summary>
    [DataContract]
    public class DspMpo24BwReductionSettings: Settings
    {
        /// <summary>
        /// generation property is inherited from the base class, which is used to specify environment (coefficient) version.
        /// </summary>
        
        /// <summary>
        /// mpo settings
        /// </summary>
        [DataMember]
        public MpoSettings Mpo { get; set; }
       
        
        /// <summary>
        /// control map
        /// </summary>
        [DataMember]
        public int[] CtrlpathMap { get; set; }

        /// <summary>
        /// output correction values
        /// </summary>
        [DataMember]
        public IDictionary<string, double[]> CalibOutputCorrection { get; set; }

        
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
        /// bandwidth reduction setting
        /// </summary>
        [DataMember]
        public double[] SndEnhaBandwidthReduction2 { get; set; }
    }
    
    /// <summary>
    /// mpo settings
    /// </summary>
    [DataContract]
    public class DspSafetyMpoSettings: Settings
    {
        /// <summary>
        /// generation property is inherited from the base class, which is used to specify environment (coefficient) version.
        /// </summary>

        /// <summary>
        /// attack coefficients
        /// </summary>
        [DataMember]
        public double SafetyMpoLeAtkCoef { get; set; }

        /// <summary>
        /// release coefficients
        /// </summary>
        [DataMember]
        public double SafetyMpoLeRelCoef { get; set; }
        
        /// <summary>
        /// calibration values
        /// </summary>
        [DataMember]
        public double SafetyMpoCalibValue { get; set; }
        
        /// <summary>
        /// offset values
        /// </summary>
        [DataMember]
        public double SafetyMpoUserValueOffset { get; set; }
        
        /// <summary>
        /// offset values
        /// </summary>
        [DataMember]
        public double SafetyMpoNonuserValueOffset { get; set; }

        /// <summary>
        /// output correction values
        /// </summary>
        [DataMember]
        public IDictionary<string, double[]> CalibOutputCorrection { get; set; }

        /// <summary>
        /// mpo value
        /// </summary>
        [DataMember]
        public double[] MpoValue { get; set; }
        
        /// <summary>
        /// technical mpo value
        /// </summary>
        [DataMember]
        public double[] MpoTechValue { get; set; }
    }
}
