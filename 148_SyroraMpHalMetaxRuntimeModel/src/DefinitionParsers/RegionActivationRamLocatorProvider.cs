namespace Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;

/// <summary>
/// A hack for supporting legacy model data.
/// This class serves as a bridge between the need for location duplication in RAM and the location provision mechanism used in the deserialization process.
/// </summary>
internal class RegionActivationRamLocatorProvider : ILocatorProvider
{
    private readonly ILocatorProvider normalLocatorProvider;
    private readonly RegionActivationRamLocator activateRegionLocator;

    public RegionActivationRamLocatorProvider(ILocatorProvider normalLocaterProvider, RegionActivationRamLocator activateRegionLocater)
    {
        this.normalLocatorProvider = normalLocaterProvider;
        this.activateRegionLocator = activateRegionLocater;
    }

    /// <summary>
    /// With activate set, the region activation locator is returned instead of the normal locator;
    /// otherwise the call goes to the wrapped provider.
    /// </summary>
    public Locator? GetLocator(string? entry = null, bool activate = false)
    {
        if (!activate)
        {
            // A null wrapped provider gives null instead of throwing.
            return this.normalLocatorProvider?.GetLocator(entry, false);
        }

        return this.activateRegionLocator;
    }
}
