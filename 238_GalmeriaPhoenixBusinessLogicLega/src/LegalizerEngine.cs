using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.Legalizer;

/// <summary>
/// The allowed range of provided compression gain limits.
/// </summary>
[DataContract]
public class LegalizerGainLimits
{
    /// <summary>
    /// The maximum allowed maximum-insertion-gain (MIG) in dB for each
    /// sample.
    /// </summary>
    [DataMember]
    public double[] MaximumGain { get; set; }

    /// <summary>
    /// The minimum allowed insertion gain (LIG) in dB for each sample.
    /// </summary>
    [DataMember]
    public double[] MinimumGain { get; set; }

    /// <summary>
    /// The soft LIG limit in dB for each sample and ear. If the limit is
    /// set outside legal range, no soft limit will be used.
    /// </summary>
    [DataMember]
    public double[] MinimumGainSoft { get; set; }

    /// <summary>
    /// The maximum allowed gain range in dB between LIG and MIG for the
    /// linear gain curve and the two low-knee compression gain curves. This
    /// range excludes any additional levels added when the offset tests
    /// are executed.
    /// </summary>
    [DataMember]
    public double MaximumGainRange { get; set; }

    /// <summary>
    /// The change in MIG for each sample relative to the
    /// MIG for the previous sample and the linear gain.
    /// </summary>
    [DataMember]
    public double[] DeltaGain { get; set; }

    /// <summary>
    /// The maximum allowed compression ratio for each sample and ear.
    /// </summary>
    [DataMember]
    public double[] MaximumCompressionRatio { get; set; }

    /// <summary>
    /// The minimum allowed compression ratio for each sample and ear.
    /// </summary>
    [DataMember]
    public double[] MinimumCompressionRatio { get; set; }
}

/// <summary>
/// The allowed range of provided maximum power output limits.
/// </summary>
[DataContract]
public class LegalizerMpoLimits
{
    /// <summary>
    /// The maximum allowed MPO in dB for each sample and ear.
    /// </summary>
    [DataMember]
    public double[] MaximumMpo { get; set; }

    /// <summary>
    /// The minimum allowed MPO in dB for each sample and ear.
    /// </summary>
    [DataMember]
    public double[] MinimumMpo { get; set; }

    /// <summary>
    /// The maximum allowed change in MPO between adjacent samples, in dB
    /// per octave in frequency. We have the same limit for LIG and in this
    /// way the prioritization of the guards for the gain curves will return
    /// the hearing instrument close to the desired response shape if
    /// legalized relative to gain first. So MPO may change less than MIG in
    /// peaky parts of the response.
    /// </summary>
    [DataMember]
    public double MaximumSlope { get; set; }
}

/// <summary>
/// Contract for a software entity that legalizes a hearing instrument
/// response, i.e., that limits the maximum insertion gain (MIG) and the
/// maximum power output (MPO) such that the resulting insertion response
/// fulfills a set of gain, compression ratio and response shape limits.
/// </summary>
public interface ILegalizerEngine
{
    /// <summary>
    /// Legalizes the maximum-insertion-gain response such that it complies
    /// with predetermined limits and returns the legalized gain response.
    /// The incoming gain response is expected to have been adjusted
    /// according to the linear and non-linear vent contribution
    /// compensations before it is passed to the method.
    /// </summary>
    /// <param name="hiKey">
    /// Identify the instrument for which the legalization should be
    /// performed.
    /// </param>
    /// <param name="gainLimits">
    /// The allowed range of provided compression gain limits.
    /// </param>
    /// <param name="kneepoints">
    /// The linear, first non-linear kneepoint and second non-linear
    /// kneepoints in dB. This and the other input arguments are expected
    /// to have already been compensated for vent contribution.
    /// </param>
    /// <param name="gainMatrix">
    /// The MIG response targeted by the tuning method before legalization
    /// in dB. The first dimension of the array is the gain type and the
    /// second the sample number.
    /// </param>
    /// <param name="linearVentCompensation">
    /// The contribution to each frequency sample and ear from the ventilation,
    /// in dB, to the linear gain where a positive value means that there is a
    /// contribution from the vent. This contribution has been subtracted from
    /// the gain curves in the decibel domain.
    /// </param>
    /// <param name="nonlinearVentCompensation">
    /// The contribution to each frequency sample and ear from the ventilation,
    /// in dB, to the non-linear gain where a positive value means that there
    /// is a contribution from the vent. This contribution has been subtracted
    /// from the gain curves in the decibel domain.
    /// </param>
    /// <param name="priority">
    /// The priority of each gain sample for the legalization
    /// in the manner guards get moved.
    /// </param>
    /// <returns>
    /// The ventilation, compression ratio and gain limit legalized linear and
    /// non-linear gain response from the tuning
    /// engine in dB. The first dimension of the array is the gain type and
    /// the second the sample number.
    /// </returns>
    double[][] LegalizeGain(HipcConfiguration hiKey,
        LegalizerGainLimits gainLimits,
        double[][] kneepoints,
        double[][] gainMatrix,
        double[][] linearVentCompensation,
        double[][] nonlinearVentCompensation,
        double[][]? priority = null);

    /// <summary>
    /// Legalizes the maximum power output (MPO) such that it complies
    /// with predetermined limits and returns the legalized MPO response.
    /// </summary>
    /// <param name="mpoLimits">
    /// The maximum power output limits that is to be observed when
    /// legalizing the response.
    /// </param>
    /// <param name="mpo">
    /// The MPO response targeted by the tuning method in dB. The array is
    /// expected to have the same number of rows as the gain matrix has
    /// samples.
    /// </param>
    /// <param name="priority">
    /// The priority of each MPO sample for the legalization
    /// in the manner guards get moved.
    /// </param>
    /// <returns>
    /// The maximum power output and allowed slope legalized MPO
    /// response from the tuning engine in dB.
    /// </returns>
    double[] LegalizeMpo(LegalizerMpoLimits mpoLimits, double[] mpo,
        double[]? priority = null);
}
