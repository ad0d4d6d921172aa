/*
 * Registers the PCS wrapper services with a DryIoc registrator, so it must run before any of them
 * is resolved. The release package installer is registered once as a singleton and then exposed
 * under both of its interfaces. The capability downloader and the refresher are also singletons,
 * while the rest take the container's default reuse.
 */
using Syrora.OneApp.Lib.Hal.Pcs.Contracts;
using Syrora.OneApp.Lib.Hal.Wrapper.Pcs.Infrastructure;
using Syrora.OneApp.Lib.Hal.Wrapper.Pcs.Infrastructure.Ccs;
using Syrora.OneApp.Lib.Hal.Wrapper.Pcs.Infrastructure.Configuration;
using Syrora.MpConfig.Core;
using DryIoc;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pcs;

public static class Composition
{
    public static void Register(IRegistrator registrator)
    {
        // A singleton, so every configuration provider instance reads its URL and secret through
        // the same downloader.
        registrator.Register<IPcsCapabilityDownloader, PcsCapabilityDownloader>(Reuse.Singleton);
        registrator.Register<IPcsConfigurationProvider, IntegrationPcsConfigurationProvider>();
        registrator.Register<IPcsWrapper, PcsWrapper>();
        registrator.RegisterMany<ReleasePackageRefresher>(Reuse.Singleton);
        registrator.Register<ReleasePackageInstaller>(Reuse.Singleton);
        // These mappings point both interfaces at the singleton registered above, so the refresher
        // and outside callers share one installer and therefore one semaphore.
        registrator.RegisterMapping<IReleasePackageInstallerInternal, ReleasePackageInstaller>();
        registrator.RegisterMapping<IReleasePackageInstaller, ReleasePackageInstaller>();
        registrator.Register<IHiidPackageInstaller, HiidPackageInstaller>();
        registrator.Register<IConfigurationPackageDescriptorHelper, ConfigurationPackageDescriptorHelper>();
    }
}
