/*
 * Builds the logging services as the program's composition registers them, in a plain
 * ServiceCollection, and checks that the resulting provider resolves logging, usage logging and
 * the sensor factory. ComposeLoggingServices returns the collection unbuilt so other tests can add
 * registrations before building it; ComposeLogging builds it directly.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.Common.Composition.Windows;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.Foundation.Tests;

public class CompositionTests
{
    /// <summary>
    /// The program's container hands out Lazy&lt;T&gt; for every registered T; the plain service
    /// collection needs it registered.
    /// </summary>
    private sealed class LazyService<T> : Lazy<T>
    {
        /// <summary>
        /// T is resolved from the provider only when Value is first read, so a Lazy&lt;T&gt; can be
        /// injected before T itself is needed.
        /// </summary>
        public LazyService(IServiceProvider provider) : base(() => provider.GetRequiredService<T>())
        {
        }
    }

    internal static ServiceCollection ComposeLoggingServices()
    {
        var services = new ServiceCollection();
        // As an open generic registration, any requested Lazy<X> resolves to a new LazyService<X>
        // on each resolution.
        services.AddTransient(typeof(Lazy<>), typeof(LazyService<>));
        new ContainerConfiguration().Configure(services);
        return services;
    }

    internal static ServiceProvider ComposeLogging() => ComposeLoggingServices().BuildServiceProvider();

    [Fact]
    public void ExportedLoggingAndUsageLoggingAreCreatedByTheContainerConfiguration()
    {
        using var provider = ComposeLogging();

        var logging = provider.GetRequiredService<ILogging<CompositionTests>>();
        var usageLogging = provider.GetRequiredService<IApplicationUsageLogging>();
        var sensorFactory = provider.GetRequiredService<IPerformanceGodzillaSensorFactory>();

        Assert.IsType<Logging<CompositionTests>>(logging);
        Assert.False(usageLogging.IsInitialized);
        Assert.NotNull(sensorFactory.CreatePerformanceGodzillaSensor(ActionType.Detect, "detect"));
    }
}
