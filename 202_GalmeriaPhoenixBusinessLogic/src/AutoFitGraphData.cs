namespace Galmeria.Phoenix.BusinessLogic;

using System;
using System.Runtime.Serialization;
using Galmeria.Phoenix;

/// <summary>
/// Session data for the automatic fit: per-side measurement dates, the initial spectrum and the
/// measured curve arrays. Array members may be null, and Copy keeps each null as null.
/// </summary>
[DataContract]
[SessionDataContract]
public class AutoFitGraphData : IGenericDataObject
{
    /// <summary>
    /// Data about the inputs and the outputs measurements of the Reugbasic measurement
    /// </summary>
    [DataMember(Order = 230)]
    public Sideable<DateTime> ReugDate { get; set; } = new Sideable<DateTime> { Left = DateTime.MinValue, Right = DateTime.MinValue };

    /// <summary>
    /// Data about the Rea measurement were gmgbasic correction is expected to be zero
    /// </summary>
    [DataMember(Order = 240)]
    public Sideable<DateTime> ReagPostDate { get; set; } = new Sideable<DateTime> { Left = DateTime.MinValue, Right = DateTime.MinValue };

    /// <summary>
    /// Data about the Rea measurement were gmg boost correction is expected to be non zero
    /// </summary>
    [DataMember(Order = 250)]
    public Sideable<DateTime> ReagManualDate { get; set; } = new Sideable<DateTime> { Left = DateTime.MinValue, Right = DateTime.MinValue };

    /// <summary>
    /// The reuginitial is the Reugbasic me4asuremwent
    /// </summary>
    [DataMember(Order = 260)]
    public Sideable<Spectrum> ReugInitial { get; set; } = new Sideable<Spectrum>();

    /// <summary>
    /// The audiograms measured by the autofit calibration.
    /// </summary>
    [DataMember(Order = 270)]
    public AutoFitSpectrum[] TubeCalibration { get; set; }

    /// <summary>
    /// The audiograms measured by the autofit fitting.
    /// (Each of these audiograms are measured using the audiometer (Simm534), before the gain is applied).
    /// </summary>
    [DataMember(Order = 280)]
    public AutoFitSpectrum[] Unaided { get; set; }

    /// <summary>
    /// The system frequency curves of the audiograms listed in Unaided.
    /// </summary>
    [DataMember(Order = 290)]
    public AutoFitSpectrum[] BeforeAdjustment { get; set; }

    /// <summary>
    /// The system frequency curves of the audiograms listed in AfterAdjustment.
    /// </summary>
    [DataMember(Order = 300)]
    public AutoFitSpectrum[] AfterAdjustment { get; set; }

    /// <summary>
    /// The manually adjusted audiograms that the respective AfterAdjustment are based on.
    /// </summary>
    [DataMember(Order = 310)]
    public AutoFitSpectrum[] Manual { get; set; }

    /// <summary>
    /// VC measurement by sii
    /// </summary>
    [DataMember(Order = 320)]
    public SiiMeasurement[] SiiMeasurement { get; set; }

    /// <summary>
    /// Target values for the REM test
    /// </summary>
    [DataMember(Order = 330)]
    public AutoFitSpectrum[] RemTargets { get; set; }

    /// <summary>
    /// Previous AfterAdjustment
    /// </summary>
    [DataMember(Order = 340)]
    public AutoFitSpectrum[] PreviousAfterAdjustment { get; set; }

    /// <summary>
    /// Returns null for null input; otherwise a new Sideable holding, for each strict side, the
    /// same Spectrum instance as the source, so the spectra themselves are not cloned here.
    /// </summary>
    private static Sideable<Spectrum> CreateCopy(Sideable<Spectrum> sideable)
    {
        Sideable<Spectrum> copy = null;
        if (sideable != null)
        {
            copy = new Sideable<Spectrum>();
            foreach (var side in sideable.StrictSides())
            {
                copy.Assign(side, sideable.Value(side));
            }
        }

        return copy;
    }

    /// <summary>
    /// The curve arrays are deep copied element by element, so changing a copy's curves leaves this
    /// instance unchanged. The date members are read without a null check, so a null ReugDate,
    /// ReagPostDate or ReagManualDate throws here.
    /// </summary>
    public IGenericDataObject Copy()
    {
        return new AutoFitGraphData
        {
            ReugInitial = CreateCopy(this.ReugInitial),
            ReugDate = new Sideable<DateTime>
            {
                Left = this.ReugDate.Left,
                Right = this.ReugDate.Right
            },
            ReagPostDate = new Sideable<DateTime>
            {
                Left = this.ReagPostDate.Left,
                Right = this.ReagPostDate.Right
            },
            ReagManualDate = new Sideable<DateTime>
            {
                Left = this.ReagManualDate.Left,
                Right = this.ReagManualDate.Right
            },
            TubeCalibration = this.CopyAutoFitSpectrumArray(this.TubeCalibration),
            Unaided = this.CopyAutoFitSpectrumArray(this.Unaided),
            BeforeAdjustment = this.CopyAutoFitSpectrumArray(this.BeforeAdjustment),
            AfterAdjustment = this.CopyAutoFitSpectrumArray(this.AfterAdjustment),
            Manual = this.CopyAutoFitSpectrumArray(this.Manual),
            SiiMeasurement = this.CopySiiMeasurements(this.SiiMeasurement),
            RemTargets = this.CopyAutoFitSpectrumArray(this.RemTargets),
            PreviousAfterAdjustment = this.CopyAutoFitSpectrumArray(this.PreviousAfterAdjustment)
        };
    }

    /// <summary>
    /// Null stays null, and an empty array gives a new empty array. The result has the same length
    /// and order as the source, so index positions are preserved.
    /// </summary>
    private AutoFitSpectrum[] CopyAutoFitSpectrumArray(AutoFitSpectrum[] source)
    {
        if (source == null)
        {
            return null;
        }

        var result = new AutoFitSpectrum[source.Length];
        for (var i = 0; i < source.Length; i++)
        {
            result[i] = source[i]?.Copy(); // If source[i] is null, clone will also return null
        }

        return result;
    }

    /// <summary>
    /// Same contract as CopyAutoFitSpectrumArray: null gives null, lengths and positions are kept,
    /// and null elements stay null.
    /// </summary>
    private SiiMeasurement[] CopySiiMeasurements(SiiMeasurement[] source)
    {
        if (source == null)
        {
            return null;
        }

        var result = new SiiMeasurement[source.Length];
        for (var i = 0; i < source.Length; i++)
        {
            result[i] = source[i]?.Copy(); // If source[i] is null, clone will also return null
        }

        return result;
    }
}
