/*
 * Declares the configuration sources, the combined client configuration and the change listener,
 * and implements a provider that builds them into one result. UpdateConfiguration first awaits the
 * capabilities from ICloudConfigurationSource and then the versioning data from
 * IVersionConfigurationSource. It hands the combined object to the IConfigurationChangedListener
 * and returns it. If either source throws, the listener is not called and the exception reaches
 * the caller. The constructor does no null checks, so a null Lazy only fails when
 * UpdateConfiguration runs.
 */
using System;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Configuration.Contracts;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Configuration
{
    public interface ICloudConfigurationSource
    {
        Task<CapabilitiesConfiguration> GetConfiguration();
    }

    public interface IVersionConfigurationSource
    {
        Task<RemoteAssistanceCloudVersioningConfiguration> GetVersionConfiguration();
    }

    public class RemoteAssistanceClientConfiguration
    {
        public CapabilitiesConfiguration Capabilities { get; set; }
        public RemoteAssistanceCloudVersioningConfiguration RemoteAssistanceCloudVersioningConfiguration { get; set; }
    }

    public interface IConfigurationProvider
    {
        Task<RemoteAssistanceClientConfiguration> UpdateConfiguration();
    }

    public interface IConfigurationChangedListener
    {
        void ConfigurationChanged(RemoteAssistanceClientConfiguration remoteAssistanceConfiguration);
    }

    [Export(typeof(IConfigurationProvider), IsSingleton = true)]
    public class ConfigurationProvider : IConfigurationProvider
    {
        private readonly Lazy<ICloudConfigurationSource> configurationSource;
        private readonly Lazy<IVersionConfigurationSource> versionConfigurationSource;
        private readonly Lazy<IConfigurationChangedListener> configurationChangedListener;
        /// <summary>
        /// The listener is resolved on its first notification, not when the provider is
        /// constructed.
        /// </summary>
        private IConfigurationChangedListener ConfigurationChangedListener => configurationChangedListener.Value;

        [ImportingConstructor]
        public ConfigurationProvider(Lazy<ICloudConfigurationSource> configurationSource, Lazy<IVersionConfigurationSource> versionConfigurationSource, Lazy<IConfigurationChangedListener> configurationChangedListener)
        {
            this.configurationSource = configurationSource;
            this.versionConfigurationSource = versionConfigurationSource;
            this.configurationChangedListener = configurationChangedListener;
        }

        public async Task<RemoteAssistanceClientConfiguration> UpdateConfiguration()
        {
            // The initializer awaits in written order: capabilities are fetched completely before
            // the version configuration is requested.
            var remoteAssistanceConfiguration = new RemoteAssistanceClientConfiguration
            {
                Capabilities = await configurationSource.Value.GetConfiguration(),
                RemoteAssistanceCloudVersioningConfiguration = await versionConfigurationSource.Value.GetVersionConfiguration()
            };

            // The listener is called on every update, even when the new values equal the previous
            // ones, and it runs before the caller receives the result.
            ConfigurationChangedListener.ConfigurationChanged(remoteAssistanceConfiguration);

            return remoteAssistanceConfiguration;
        }
    }
}
