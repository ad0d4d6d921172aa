/*
 * One side's REM measurement: input level, spectra, two percentile spectra and optional SII
 * values.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

using System.Runtime.Serialization;

[DataContract]
public class RemData
{
    [DataMember]
    public int InputLevel { get; set; }
    [DataMember]
    public Spectrum OutputSpectrum { get; set; }
    [DataMember]
    public Spectrum InputSpectrum { get; set; }
    [DataMember]
    public Spectrum Percentile30 { get; set; }
    [DataMember]
    public Spectrum Percentile99 { get; set; }
    /// <summary>
    /// Nullable, so "no SII value" stays distinct from 0.
    /// </summary>
    [DataMember]
    public int? UnaidedSii { get; set; }
    [DataMember]
    public int? AidedSii { get; set; }
}
