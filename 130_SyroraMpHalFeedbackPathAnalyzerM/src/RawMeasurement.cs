/*
 * Holds the collected data for one port's measurement as values set once in the constructor. The
 * analyzer settings stay private, and only the device's configuration dictionary is exposed from
 * them.
 */
namespace Syrora.MpHal.FeedbackPathAnalyzerManager;

using System;
using System.Collections.Generic;

internal class RawMeasurement
{
    private readonly AnalyzerSettings settings;

    public RawMeasurement(
        string port,
        AnalyzerSettings settings,
        IFirCoefficients firCoefficients,
        double[] backgroundNoiseLevels,
        TimeSpan elapsedTime,
        int remainingTime)
    {
        this.Port = port;
        this.settings = settings;
        this.FirCoefficients = firCoefficients;
        this.BackgroundNoiseLevels = backgroundNoiseLevels;
        this.ElapsedTime = elapsedTime;
        this.RemainingTime = remainingTime;
    }

    public string Port { get; }

    /// <summary>
    /// Read through on every access, so a null settings or DeviceData fails here rather than in the
    /// constructor.
    /// </summary>
    public IReadOnlyDictionary<string, object> Instrument
    {
        get
        {
            return this.settings.DeviceData.HipcConfiguration;
        }
    }

    /// <summary>
    /// Instrument can be passed directly to this object's MeasurementIsInvalid, since the parameter
    /// types match.
    /// </summary>
    public IFirCoefficients FirCoefficients { get; }

    public double[] BackgroundNoiseLevels { get; }

    public TimeSpan ElapsedTime { get; }

    public int RemainingTime { get; }
}
