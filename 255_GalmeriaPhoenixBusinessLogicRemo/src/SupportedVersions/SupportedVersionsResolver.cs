/*
 * Gathers the version ranges and channels of the BL and HAL version info providers, plus the
 * channels of the no-versioning provider, into one SupportedVersionsAndChannels result. The
 * supported brand list is added to the same result. The three providers are injected as named
 * instances and keyed by VersionInfoProviderType. Each resolution queries the brands fresh from
 * the model.
 */
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.Composition;
using Galmeria.RemoteAssistance.CloudSessionInterface;
using Galmeria.RemoteAssistance.CloudTransportInterface;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.SupportedVersions
{
    [Export(typeof(ISupportedVersionsResolver), IsSingleton = false)]
    public class SupportedVersionsResolver : ISupportedVersionsResolver
    {
        private readonly Dictionary<VersionInfoProviderType, IVersionInfoProvider> versionInfoProviders;
        private readonly IQueryHipcModel queryHipcModel;

        [ImportingConstructor]
        public SupportedVersionsResolver([Instance("Bl")]IVersionInfoProvider blVersionInfoProvider, [Instance("Hal")] IVersionInfoProvider halVersionInfoProvider,
            [Instance("NoVersioning")] IVersionInfoProvider noVersioningProvider, IQueryHipcModel queryHipcModel)
        {
            // All three keys are filled here, so the indexer lookups in
            // ResolveSupportedVersionsAndChannels always find a provider.
            this.versionInfoProviders = new Dictionary<VersionInfoProviderType, IVersionInfoProvider>
                {
                    {VersionInfoProviderType.Bl, blVersionInfoProvider},
                    {VersionInfoProviderType.Hal, halVersionInfoProvider},
                    {VersionInfoProviderType.NoVersioning, noVersioningProvider }
                };
            this.queryHipcModel = queryHipcModel;
        }

        public SupportedVersionsAndChannels ResolveSupportedVersionsAndChannels(string brandName)
        {
            // Brand identifiers are turned into strings with ToString, and brandName is passed
            // through to the result unchanged.
            var brands = queryHipcModel.GetSupportedBrands().Select(b => b.InternalInstrumentBrandUid.ToString()).ToList();

            return new SupportedVersionsAndChannels(
                this.versionInfoProviders[VersionInfoProviderType.Bl].SupportedVersionRange,
                this.versionInfoProviders[VersionInfoProviderType.Hal].SupportedVersionRange,
                this.versionInfoProviders[VersionInfoProviderType.Bl].SupportedChannels,
                this.versionInfoProviders[VersionInfoProviderType.Hal].SupportedChannels,
                this.versionInfoProviders[VersionInfoProviderType.NoVersioning].SupportedChannels,brands, brandName);
        }
    }
}
