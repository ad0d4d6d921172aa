using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.SelectionEngine;

/// <summary>
/// A service which allows to read hearing instrument properties.
/// </summary>
public interface IInstrumentPropertiesReader
{
    /// <summary>
    /// Gets description for the latest instrument.
    /// </summary>
    /// <param name="instrumentKey">The instrument key.</param>
    /// <param name="onlyIfMatches">If true, then latest description will not be returned if instruments doesn't match to the latest known description.</param>
    VersionedModel GetModelLatestVersion(HipcConfiguration instrumentKey, bool onlyIfMatches = false);

    /// <summary>
    /// Checks if the instrument matches to the specified version.
    /// </summary>
    /// <param name="instrumentKey">The HIPC instrument.</param>
    /// <param name="version">The model version.</param>
    bool InstrumentMatchesToVersion(HipcConfiguration instrumentKey, VersionedModel version);

    /// <summary>
    /// Checks if the instruments supported by the running platform.
    /// </summary>
    /// <param name="instruments">The sideable instrument data.</param>
    bool AreInstrumentSupportedByPlatform(Sideable<HipcConfiguration> instruments);

    /// <summary>
    /// Checks if the instruments are cofittable.
    /// </summary>
    /// <param name="instruments">The sideable instrument data.</param>
    bool AreInstrumentsCofittable(Sideable<HipcConfiguration> instruments);
}
