/*
 * Fills a dependency-injection collection by applying two other container configurations, then
 * adding a factory for SQLite-backed configuration storage built from services resolved from that
 * same container.
 */
using Syrora.MpHal.ChipService.RemoteAssistance;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpConfig.Core;

namespace Syrora.MpHal.Composition.Android
{
    public sealed class ContainerConfiguration
    {
        public void Configure(IServiceCollection serviceCollection)
        {
            new Syrora.MpHal.Composition.Android.Core.ContainerConfiguration().Configure(serviceCollection);
            new Syrora.MpHal.Composition.Common.ContainerConfiguration().Configure(serviceCollection);

            // Transient means every resolution builds a new storage instance, reading the data
            // address when it is requested.
            serviceCollection.AddTransient<IHIConfigurationStorage>(provider =>
            {
                var configurationDataAddressProvider = provider.GetRequiredService<IConfigurationDataAddressProvider>();
                var loggingService = provider.GetRequiredService<Syrora.MpHal.LoggingInterface.ILogger<SQLiteHIConfigurationStorage>>();
                return new SQLiteHIConfigurationStorage(configurationDataAddressProvider.ConfigurationDataAddress, loggingService);
            });
        }
    }
}
