namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Provides information about screen resolution.
/// </summary>
public interface IScreenResolutionProvider
{
    /// <summary>
    /// Gets raw screen resoultion as (horizontal, vertical) tuple. Can be null,
    /// when resolution could not be fetched.
    /// </summary>
    /// <returns>Tupe with resolution (horizontal, vertical).</returns>
    (int Horizontal, int Vertical)? GetScreenResolution();

    /// <summary>
    /// Gets effevtive screen resoultion as (horizontal, vertical) tuple. Can be null,
    /// when resolution could not be fetched. Effecitve resolution takes screen scaling into account.
    /// </summary>
    /// <returns>Tupe with resolution (horizontal, vertical).</returns>
    (int Horizontal, int Vertical)? GetEffectiveScreenResolution();

    /// <summary>
    /// Gets screen scale. If cannot be fetched, returns 1.0.
    /// </summary>
    /// <returns>Scale factor.</returns>
    public double GetScreenScale();
}
