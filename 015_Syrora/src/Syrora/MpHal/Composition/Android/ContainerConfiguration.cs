/*
 * Registers the Android service graph: the Core and then the Common container registrations,
 * followed by a transient SQLite-backed configuration storage built from services resolved at that
 * time.
 */
using Syrora.MpConfig.Core;
using Syrora.MpHal.ChipService.RemoteAssistance;
using Syrora.MpHal.Composition.Android.Core;
using Syrora.MpHal.Composition.Common;
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.MpHal.Composition.Android
{
    public sealed class ContainerConfiguration
    {
        public void Configure(IServiceCollection serviceCollection)
        {
            // Microsoft DI returns the last registration when a single service is resolved, so
            // this order decides which registration wins for any duplicated type.
            new Core.ContainerConfiguration().Configure(serviceCollection);
            new Common.ContainerConfiguration().Configure(serviceCollection);

            // Being transient, each resolution builds a new storage and reads
            // ConfigurationDataAddress again; GetRequiredService throws if the address provider or
            // logger is not registered.
            serviceCollection.AddTransient<IHIConfigurationStorage>(provider =>
                new SQLiteHIConfigurationStorage(
                    provider.GetRequiredService<IConfigurationDataAddressProvider>()?.ConfigurationDataAddress,
                    provider.GetRequiredService<LoggingInterface.ILogger<SQLiteHIConfigurationStorage>>()
                )
            );
        }
    }
}
