/*
 * Base for builders that turn session data for one side into AutoFit print data, with a helper
 * that returns element-by-element copies of acoustic string properties.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;

internal abstract class AutoFitPrintDataBuilder
{
    protected IRemFeaturesProvider remFeaturesProvider;

    public abstract AutoFitPrintData Build(SessionData sessionData, StrictSide side);

    public AutoFitPrintDataBuilder(IRemFeaturesProvider remFeaturesProvider)
    {
        this.remFeaturesProvider = remFeaturesProvider;
    }

    /// <summary>
    /// This is a deferred iterator: a null or empty array yields an empty sequence, and each other
    /// element is copied and cast back to StringProperty.
    /// </summary>
    protected IEnumerable<StringProperty> CopyAcoustics(StringProperty[] acoustics)
    {
        if (acoustics == null || !acoustics.Any())
        {
            yield break;
        }

        foreach (var acoustic in acoustics)
        {
            yield return (StringProperty)acoustic.Copy();
        }
    }
}
