using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;

/// <summary>
/// Rates audiograms: severity from the four-frequency average (500, 1000, 2000, 4000 Hz) of the
/// sensorineural threshold plus the low-frequency conductive component, and shape from the
/// difference between the high (2 and 4 kHz) and low (250 and 500 Hz) frequency thresholds.
/// </summary>
[Export(typeof(IAudiogramCategorization), IsSingleton = true)]
public class AudiogramCategorizationImplementation : IAudiogramCategorization
{
    private static readonly double[] AverageFrequencies = { 500, 1000, 2000, 4000 };
    private static readonly double[] LowFrequencies = { 250, 500 };
    private static readonly double[] HighFrequencies = { 2000, 4000 };

    private static readonly string[] SeverityOrder =
    {
        AudiogramSeverity.Undefined, AudiogramSeverity.MildModerate, AudiogramSeverity.ModerateSevere, AudiogramSeverity.Severe, AudiogramSeverity.Profound
    };

    [ImportingConstructor]
    public AudiogramCategorizationImplementation()
    {
    }

    /// <summary>The more severe of the two sides; a side without a rating does not count.</summary>
    public string CalculateSeverityBinaural(Sideable<string> severity)
    {
        if (severity == null)
        {
            return AudiogramSeverity.Undefined;
        }

        return severity.StrictSides()
            .Select(side => severity.Value(side) ?? AudiogramSeverity.Undefined)
            .OrderByDescending(value => Array.IndexOf(SeverityOrder, value))
            .FirstOrDefault() ?? AudiogramSeverity.Undefined;
    }

    public string CalculateSeverityMonaural(Audiogram bcSensorineural, double conductionalComponentLF)
    {
        if (bcSensorineural == null || bcSensorineural.IsEmpty())
        {
            return AudiogramSeverity.Undefined;
        }

        var loss = Average(bcSensorineural, AverageFrequencies) + Math.Max(0, conductionalComponentLF);
        if (loss <= 55)
        {
            return AudiogramSeverity.MildModerate;
        }

        if (loss <= 70)
        {
            return AudiogramSeverity.ModerateSevere;
        }

        return loss <= 90 ? AudiogramSeverity.Severe : AudiogramSeverity.Profound;
    }

    public IDictionary<string, double> CalculateScores(HipcConfiguration instrumentId, Audiogram acProcessed, Audiogram bcSensorineural, Audiogram uclSensorineural)
    {
        var scores = new Dictionary<string, double>();
        if (acProcessed != null && !acProcessed.IsEmpty())
        {
            scores["AcAverage"] = Average(acProcessed, AverageFrequencies);
            scores["AcSlope"] = Average(acProcessed, HighFrequencies) - Average(acProcessed, LowFrequencies);
        }

        if (bcSensorineural != null && !bcSensorineural.IsEmpty())
        {
            scores["BcSensorineuralAverage"] = Average(bcSensorineural, AverageFrequencies);
        }

        if (uclSensorineural != null && !uclSensorineural.IsEmpty())
        {
            scores["UclAverage"] = Average(uclSensorineural, AverageFrequencies);
        }

        return scores;
    }

    /// <summary>
    /// The shape of the side's AC audiogram from its high-minus-low slope: 35 dB or more is a ski
    /// slope, 25 dB or more a borderline ski slope, 10 dB or more a slope, a fall of more than 10 dB
    /// a reverse slope, else flat.
    /// </summary>
    public string CalculateShape(StrictSide strictSide, Sideable<HipcConfiguration> hipcConfigurations, Sideable<Audiogram> acAudiogram,
        Sideable<Audiogram> bcAudiogram, Sideable<Audiogram> uclAudiogram)
    {
        var ac = acAudiogram?.StrictSides().Contains(strictSide) == true ? acAudiogram.Value(strictSide) : null;
        if (ac == null || ac.IsEmpty())
        {
            return AudiogramSeverity.Undefined;
        }

        var slope = Average(ac, HighFrequencies) - Average(ac, LowFrequencies);
        if (slope >= 35)
        {
            return AudiogramShape.Ski;
        }

        if (slope >= 25)
        {
            return AudiogramShape.BorderlineSki;
        }

        if (slope >= 10)
        {
            return AudiogramShape.Slope;
        }

        return slope < -10 ? AudiogramShape.ReverseSlope : AudiogramShape.Flat;
    }

    private static double Average(Spectrum audiogram, double[] frequencies)
    {
        return frequencies.Average(frequency => audiogram.GetValue(frequency));
    }
}
