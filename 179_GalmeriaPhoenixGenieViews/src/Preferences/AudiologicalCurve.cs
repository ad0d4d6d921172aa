namespace Galmeria.Phoenix.GenieViews.Preferences;

/// <summary>
/// Represents the curves used for Audiological Curve Configuration Preference page.
/// </summary>
public enum AudiologicalCurve
{
    /// <summary>
    /// AidedSpectrum Curve.
    /// </summary>
    AidedSpectrum = 0,

    /// <summary>
    /// UnAidedSpectrumSideA Curve.
    /// </summary>
    UnaidedSpectrum = 1,

    /// <summary>
    /// MPO Curve.
    /// </summary>
    MPO = 2,

    /// <summary>
    /// Input Curve.
    /// </summary>
    Input = 3,

    /// <summary>
    /// Output Curve.
    /// </summary>
    Output = 4,

    /// <summary>
    /// MCL Curve.
    /// </summary>
    MCL = 5,

    /// <summary>
    /// MCR Curve.
    /// </summary>
    MCR = 6,

    /// <summary>
    /// Aided Spectrum - Frequency Lowering On Curve.
    /// </summary>
    AidedSpectrumFrequencyLoweringOn = 7,

    /// <summary>
    /// Aided Spectrum - Frequency Lowering Off Curve.
    /// </summary>
    AidedSpectrumFrequencyLoweringOff = 8
}
