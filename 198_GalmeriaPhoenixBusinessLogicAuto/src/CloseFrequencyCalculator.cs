/*
 * Gives the auto-fit close frequency for an instrument configuration. It returns a fixed 850 when
 * the configuration has open dome acoustics and 0 otherwise.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine;

[Export(typeof(ICloseFrequencyCalculator))]
public class CloseFrequencyCalculator : ICloseFrequencyCalculator
{
    private readonly IQueryFeatureTogglesConfiguration featureToggles;

    private const double OpenDomeAcousticsCloseFreq = 850;

    [ImportingConstructor]
    public CloseFrequencyCalculator(IQueryFeatureTogglesConfiguration featureToggles)
    {
        this.featureToggles = featureToggles;
    }

    /// <summary>
    /// The result depends only on HasOpenDomeAcoustics, so it is non-zero only for open-dome
    /// configurations.
    /// </summary>
    public double CalculateCloseFrequency(HipcConfiguration instrumentKey)
    {
        if (!instrumentKey.HasOpenDomeAcoustics())
        {
            return 0;
        }

        return OpenDomeAcousticsCloseFreq;
    }
}
