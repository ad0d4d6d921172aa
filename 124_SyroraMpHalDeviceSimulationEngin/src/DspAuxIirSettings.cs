using System.Numerics;
using System.Runtime.Serialization;

namespace Syrora.MpHal.DeviceSimulationEngine;

/// <summary>
/// Auxiliary IIR filter; the coefficient sets are used only when the enable flag is set.
/// </summary>
[DataContract]
public class DspAuxIirSettings: Settings
{
    /// <summary>
    /// AUX IIR filter enable flag, pilot value
    /// </summary>
    [DataMember]
    public bool AuxIir1Enable { get; set; }

    /// <summary>
    /// The 1st set of IIR filter coefs of length biquad_stages
    /// </summary>
    [DataMember]
    public double[] AuxIir1BiquadCoeffs1 { get; set; }

    /// <summary>
    /// The 2nd set of IIR filter coefs of length biquad_stages
    /// </summary>
    [DataMember]
    public double[] AuxIir1BiquadCoeffs2 { get; set; }
    
    /// <summary>
    /// sampling frequency of the filter
    /// </summary>
    [DataMember]
    public double SamplingFrequency { get; set; }
}
