namespace Galmeria.Phoenix.GenieViews.Preferences;

/// <summary>
/// resolutions options for the 2 cc broad band
/// </summary>
public enum BroadbandResolution
{
    /// <summary>
    /// Undefined resolution.
    /// </summary>
    Undefined = 0,

    /// <summary>
    /// Octave Band One Twentyfourth resolution.
    /// </summary>
    OctaveBandOneTwentyfourth = 1,

    /// <summary>
    /// Octave Band One Third resolution.
    /// </summary>
    OctaveBandOneThird = 2,

    /// <summary>
    /// Power Spectral Density resolution.
    /// </summary>
    PowerSpectralDensity = 3
};
