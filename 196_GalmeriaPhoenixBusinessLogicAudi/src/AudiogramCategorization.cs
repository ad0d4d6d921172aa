/*
 * Defines the severity and shape category names used in audiogram categorization, plus the
 * contract for computing severity, scores and shape. Each constant's value is its own identifier,
 * taken via nameof, so the strings stay in step with the names.
 */
using System.Collections.Generic;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;

/// <summary>
/// Severity labels, including Undefined for a severity that cannot be placed.
/// </summary>
public static class AudiogramSeverity
{
    public const string Undefined = nameof(Undefined);
    public const string MildModerate = nameof(MildModerate);
    public const string ModerateSevere = nameof(ModerateSevere);
    public const string Severe = nameof(Severe);
    public const string Profound = nameof(Profound);
}

/// <summary>
/// Audiogram shape labels.
/// </summary>
public static class AudiogramShape
{
    public const string BorderlineSki = nameof(BorderlineSki);
    public const string Ski = nameof(Ski);
    public const string ReverseSlope = nameof(ReverseSlope);
    public const string Flat = nameof(Flat);
    public const string Slope = nameof(Slope);
}

public interface IAudiogramCategorization
{
    string CalculateSeverityBinaural(Sideable<string> severity);
    /// <summary>
    /// Monaural severity takes the sensorineural BC audiogram together with a separate
    /// low-frequency conductive value.
    /// </summary>
    string CalculateSeverityMonaural(Audiogram bcSensorineural, double conductionalComponentLF);
    IDictionary<string, double> CalculateScores(HipcConfiguration instrumentId, Audiogram acProcessed, Audiogram bcSensorineural, Audiogram uclSensorineural);
    /// <summary>
    /// StrictSide selects the side whose shape is computed from the per-side configurations and
    /// audiograms.
    /// </summary>
    string CalculateShape(StrictSide strictSide, Sideable<HipcConfiguration> hipcConfigurations, Sideable<Audiogram> acAudiogram,
                          Sideable<Audiogram> bcAudiogram, Sideable<Audiogram> uclAudiogram);
}
