using System.Collections.Generic;
using System.Numerics;
using System.Runtime.Serialization;

#nullable enable

namespace Syrora.MpHal.DeviceSimulationEngine
{
    /// <summary>
    /// Gain path settings; nullable context is enabled in this file, so non-nullable reference
    /// members warn if left unset.
    /// </summary>
    [DataContract]
    public class DspGainPathSettings: Settings
    {
        /// <summary>
        /// generation property is inherited from the base class, which is used to specify environment (coefficient) version.
        /// </summary>

        /// <summary>
        /// determine if hf sensation is enable or disabled high frequency control path setting Fps 26.35
        /// </summary>
        [DataMember]
        public bool FlEnableHF { get; set; }

        /// <summary>
        /// high frequency control path frequency band setting Fps 32.99
        /// </summary>
        [DataMember]
        public int FlFcBinOrg { get; set; }

        /// <summary>
        /// compressor settings
        /// </summary>
        [DataMember]
        public CompressorSettings Compressor { get; set; }

        /// <summary>
        /// control path settings
        /// </summary>
        [DataMember]
        public CtrlPathSettings Ctrlpath { get; set; }

        /// <summary>
        /// gain path alpha values
        /// </summary>
        [DataMember]
        public double[] GainpathAlpha { get; set; }

        /// <summary>
        /// gain path mapping
        /// </summary>
        [DataMember]
        public int[] GainpathMap { get; set; }

        /// <summary>
        /// internal microphone settings
        /// </summary>
        [DataMember]
        public IDictionary<string, double[]> InternalMic { get; set; } // The elements of the array can be either Complex or doubles

        /// <summary>
        /// gain to provide fullon sensation at 0dbspl input level
        /// </summary>
        [DataMember]
        public FullOnGainSettings Fog { get; set; }
        
        /// <summary>
        /// Igmax values for the gain path.
        /// </summary>
        [DataMember]
        public double[] Igmax { get; set; }

        /// <summary>
        /// microphone path input gain [dB SPL]
        /// </summary>
        [DataMember]
        public double MicPathInputGain { get; set; }
    }
    
    /// <summary>
    /// Aux variant of the gain path; the nullable aux arrays may be absent from serialized data.
    /// </summary>
    [DataContract]
    public class DspGainPathAuxSettings: Settings
    {
        /// <summary>
        /// generation property is inherited from the base class, which is used to specify environment (coefficient) version.
        /// </summary>

        [DataMember]
        public bool FlEnableHF { get; set; }

        /// <summary>
        /// high frequency control path frequency band setting Fps 32.99
        /// </summary>
        [DataMember]
        public int FlFcBinOrg { get; set; }

        /// <summary>
        /// compressor settings
        /// </summary>
        [DataMember]
        public CompressorSettings Compressor { get; set; }

        /// <summary>
        /// control path settings
        /// </summary>
        [DataMember]
        public CtrlPathSettings Ctrlpath { get; set; }

        /// <summary>
        /// gain path alpha values
        /// </summary>
        [DataMember]
        public double[] GainpathAlpha { get; set; }

        /// <summary>
        /// gain path mapping
        /// </summary>
        [DataMember]
        public int[] GainpathMap { get; set; }

        /// <summary>
        /// internal microphone settings
        /// </summary>
        [DataMember]
        public IDictionary<string, double[]> InternalMic { get; set; } // The elements of the array can be either Complex or doubles

        /// <summary>
        /// gain to provide fullon sensation at 0dbspl input level
        /// </summary>
        [DataMember]
        public FullOnGainSettings Fog { get; set; }

        /// <summary>
        /// Optional; null means no aux output correction is supplied.
        /// </summary>
        [DataMember]
        public double[]? AuxOutputCorrection { get; set; }
        
        [DataMember]
        public double[]? AuxBassBoost { get; set; }
        
        /// <summary>
        /// Optional ceiling for aux path gain; may be null.
        /// </summary>
        [DataMember]
        public double[]? AuxPathMaxGain { get; set; }
        
        /// <summary>
        /// microphone path input gain [dB SPL]
        /// </summary>
        [DataMember]
        public double MicPathInputGain { get; set; }
    }

    /// <summary>
    /// Streaming aux variant without internal mic, full-on gain or input gain members.
    /// </summary>
    [DataContract]
    public class DspGainPathAuxStreamingSettings : Settings
    {
        /// <summary>
        /// generation property is inherited from the base class, which is used to specify environment (coefficient) version.
        /// </summary>

        [DataMember]
        public bool FlEnableHF { get; set; }

        /// <summary>
        /// high frequency control path frequency band setting Fps 32.99
        /// </summary>
        [DataMember]
        public int FlFcBinOrg { get; set; }

        /// <summary>
        /// compressor settings
        /// </summary>
        [DataMember]
        public CompressorSettings Compressor { get; set; }

        /// <summary>
        /// control path settings
        /// </summary>
        [DataMember]
        public CtrlPathSettings Ctrlpath { get; set; }

        /// <summary>
        /// gain path alpha values
        /// </summary>
        [DataMember]
        public double[] GainpathAlpha { get; set; }

        /// <summary>
        /// gain path mapping
        /// </summary>
        [DataMember]
        public int[] GainpathMap { get; set; }

        /// <summary>
        /// Optional, like the matching aux members; null when not supplied.
        /// </summary>
        [DataMember]
        public double[]? AuxOutputCorrection { get; set; }

        [DataMember]
        public double[]? AuxBassBoost { get; set; }
    }
}
