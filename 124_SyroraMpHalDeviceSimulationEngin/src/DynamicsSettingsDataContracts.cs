using System.Runtime.Serialization;

namespace Syrora.MpHal.DeviceSimulationEngine
{
    /// <summary>
    /// Compressor parameters; not a Settings subclass, so it carries its own Generation version.
    /// </summary>
    [DataContract]
    public class CompressorSettings
    {
        /// <summary>
        /// generation property, which is used to specify environment (coefficient) version.
        /// </summary>
        [DataMember]
        public System.Version Generation { get; set; }

        /// <summary>
        /// settings for abs()^2 block
        /// </summary>
        [DataMember]
        public string Abssqr { get; set; }
        
        /// <summary>
        /// mapping between wide-band and sub-band gains
        /// </summary>
        [DataMember]
        public double[][] WsMapmtx { get; set; }
                
        /// <summary>
        /// calibration parameters of the block
        /// </summary>
        [DataMember]
        public double[] OgleCalibValue { get; set; }
        
        /// <summary>
        /// gain mapping matrix
        /// </summary>
        [DataMember]
        public int[] Map { get; set; }
        
        /// <summary>
        /// calibration parameters of the block
        /// </summary>
        [DataMember]
        public double[] AudiologicalCalib { get; set; }
        
        /// <summary>
        /// gain settings
        /// </summary>
        [DataMember]
        public GainSettings Gain { get; set; }
        
        /// <summary>
        /// aam gain settings
        /// </summary>
        [DataMember]
        public GainSettings AamGain { get; set; }
        
        /// <summary>
        /// Aam weight
        /// </summary>
        [DataMember]
        public double AamWeight { get; set; }
  
        /// <summary>
        /// release time
        /// </summary>
        [DataMember]
        public double[] LeRelCoef { get; set; }
        
        /// <summary>
        /// time constants
        /// </summary>
        [DataMember]
        public double[] OgleRelMinval { get; set; }
        
        /// <summary>
        /// attack time constants
        /// </summary>
        [DataMember]
        public double[] LeAtkCoef { get; set; }
        
        /// <summary>
        /// attack band obs factors
        /// </summary>
        [DataMember]
        public double[] OgleAtkMinval { get; set; }
        
        /// <summary>
        /// release time for hybrid compressor part
        /// </summary>
        [DataMember]
        public double[] HybridLeRelCoef { get; set; }
        
        /// <summary>
        /// release obs value for hybrid compressor part
        /// </summary>
        [DataMember]
        public double[] HybridOgleRelMinval { get; set; }
        
        /// <summary>
        /// attack time constants for hybrid compressor 
        /// </summary>
        [DataMember]
        public double[] HybridLeAtkCoef { get; set; }
        
        /// <summary>
        /// attack obs values for hybrid compressor part
        /// </summary>
        [DataMember]
        public double[] HybridOgleAtkMinval { get; set; }
        
        /// <summary>
        /// calibration values for hybrid compressor part
        /// </summary>
        [DataMember]
        public double[] HybridCalibration { get; set; }
        
        /// <summary>
        /// enable hybrid compressor 
        /// </summary>
        [DataMember]
        public int HybridEnable { get; set; }
        
        /// <summary>
        /// lower saturation limit for hybrid compressor
        /// </summary>
        [DataMember]
        public double HybridSaturationLower { get; set; }
        
        /// <summary>
        /// upper saturation limit for hybrid compressor
        /// </summary>
        [DataMember]
        public double HybridSaturationUpper { get; set; }  
    }

    /// <summary>
    /// Control path mapping; Numchan gives the number of channels the Map addresses.
    /// </summary>
    [DataContract]
    public class CtrlPathSettings
    {
        /// <summary>
        /// generation property, which is used to specify environment (coefficient) version.
        /// </summary>
        [DataMember]
        public System.Version Generation { get; set; }
        
        /// <summary>
        /// control path parameters
        /// </summary>
        [DataMember]
        public int[] Map { get; set; }
        
        /// <summary>
        /// control path parameters
        /// </summary>
        [DataMember]
        public int Numchan { get; set; }
    }
    
    /// <summary>
    /// Kneepoint gain curve: row i of Kneepoints pairs with row i of Values, so both must have
    /// matching shapes.
    /// </summary>
    [DataContract]
    public class GainSettings
    {
        /// <summary>
        /// generation property, which is used to specify environment (coefficient) version.
        /// </summary>
        [DataMember]
        public System.Version Generation { get; set; }

        /// <summary>
        /// K, number of kneepoints
        /// </summary>
        [DataMember]
        public double[][] Kneepoints { get; set; }
        
        /// <summary>
        /// Gain values associated with the kneepoints
        /// </summary>
        [DataMember]
        public double[][] Values { get; set; }
        
        /// <summary>
        /// Maximum gains
        /// </summary>
        [DataMember]
        public double[] Maxval { get; set; }
        
        /// <summary>
        /// minimum gains
        /// </summary>
        [DataMember]
        public double[] Minval { get; set; }
    }    
    
    /// <summary>
    /// Directed gain options for the beamformer.
    /// </summary>
    [DataContract]
    public class DirGainSettings
    {
        /// <summary>
        /// generation property, which is used to specify environment (coefficient) version.
        /// </summary>
        [DataMember]
        public System.Version Generation { get; set; }

        /// <summary>
        /// directed gain parameters
        /// </summary>
        [DataMember]
        public bool BeamformerBypass { get; set; }
        
        /// <summary>
        /// directed gain parameters
        /// </summary>
        [DataMember]
        public bool WeightSwap { get; set; }
        
        /// <summary>
        /// directed gain parameters
        /// </summary>
        [DataMember]
        public bool GainSwap { get; set; }
        
        /// <summary>
        /// the data selected is dependent on the value WeightSwap, when the value of beamformerBypass is true
        /// </summary>
        [DataMember]
        public System.Numerics.Complex[] FixedBeta { get; set; }

        /// <summary>
        /// I2SI correction vector applied to noise after beamformer, I2SI = in to synthesis
        /// </summary>
        [DataMember]
        public double[] I2siCorrection { get; set; }
    }

    /// <summary>
    /// Full-on gain parameters, versioned independently through Generation.
    /// </summary>
    [DataContract]
    public class FullOnGainSettings
    {
        /// <summary>
        /// generation property, which is used to specify environment (coefficient) version.
        /// </summary>
        [DataMember]
        public System.Version Generation { get; set; }

        /// <summary>
        /// full-on gain at 0 dBSPL in.
        /// </summary>
        [DataMember]
        public double[] FullOnGain { get; set; }
        
        /// <summary>
        /// Partial-output sensitivity reference test satisfied by max-gain
        /// </summary>
        [DataMember]
        public double ReferenceTestGain { get; set; }
        
        /// <summary>
        /// second set of gain vector to closed the phoneic reference test gap
        /// </summary>
        [DataMember]
        public double[] ReferenceTestGain2 { get; set; }
        
        /// <summary>
        /// For Build-to-Hearing-loss compliance
        /// </summary>
        [DataMember]
        public double BuildToHearingLossGain { get; set; }
        
        /// <summary>
        /// Maximum gain allowed on the microphone path.
        /// </summary>
        [DataMember]
        public double[] MicPathMaxGain { get; set; }
        
        /// <summary>
        /// correction enable flag
        /// </summary>
        [DataMember]
        public bool CorrectionEnable { get; set; }
        
        /// <summary>
        /// minimum correction gain
        /// </summary>
        [DataMember]
        public double MinCorrection { get; set; }
 
    }
}
