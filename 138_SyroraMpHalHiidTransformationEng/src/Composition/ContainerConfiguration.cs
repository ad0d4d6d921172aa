namespace Syrora.MpHal.HiidTransformationEngine.Composition;

using global::Microsoft.Extensions.DependencyInjection;

/// <summary>
/// Container configuration class of the HIID transformation engine.
/// </summary>
public sealed class ContainerConfiguration
{
    /// <summary>
    /// Configures the linker container adding the provided services to the collection
    /// with correct object lifetime (singleton, scope or transient).
    /// </summary>
    /// <param name="serviceCollection">Collection of provided services.</param>
    public void Configure(IServiceCollection serviceCollection)
    {
        // Cross bar provider as transient
        serviceCollection.AddTransient<ICrossBarProvider>(provider => new CrossBarProvider(
            provider.GetRequiredService<MetaxRuntimeModel.Uda.IUdaContextFactory>(),
            provider.GetRequiredService<IUdaHiidExecutorCollectionFactory>(),
            provider.GetRequiredService<MetaxRuntimeModel.Uda.IUdaFunctionExecutorFactory>(),
            provider.GetRequiredService<LoggingInterface.ILoggerProvider>()));

        // HII data collection factory as transient
        serviceCollection.AddTransient<IHiidCollectionFactory>(provider => new HiidCollectionFactory(
            provider.GetRequiredService<HardwareAbstractionInterfaces.IHiidModelProvider>()));

        // HII transformation engine as singleton
        serviceCollection.AddSingleton<IHiidTransformationEngine>(provider => new HiidTransformationEngine(
            provider.GetRequiredService<IHiidCollectionFactory>(),
            provider.GetRequiredService<ICrossBarProvider>(),
            provider.GetRequiredService<HardwareAbstractionInterfaces.IHiidModelProvider>()));

        // HII executor collection factory as transient
        serviceCollection.AddTransient<IUdaHiidExecutorCollectionFactory>(provider => new UdaHiidExecutorCollectionFactory(
            provider.GetRequiredService<HardwareAbstractionInterfaces.IHiidModelProvider>(),
            provider.GetRequiredService<MetaxRuntimeModel.Uda.IUdaWorkflowFactory>()));
    }
}
