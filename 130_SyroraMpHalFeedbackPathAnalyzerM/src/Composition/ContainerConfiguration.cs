/*
 * Registers the feedback path analyzer services with a Microsoft.Extensions.DependencyInjection
 * container. Each service is built by a lambda that pulls its dependencies from the provider when
 * it is resolved, so the order of registration inside Configure does not matter.
 */
namespace Syrora.MpHal.FeedbackPathAnalyzerManager.Composition;

using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.WorkflowProcessor;

using Microsoft.Extensions.DependencyInjection;

/// <summary>Manages registration and initialization of dependency injection of Microsoft.Extensions.DependencyInjection</summary>
public sealed class ContainerConfiguration
{
    /// <summary>Register services</summary>
    /// <param name="serviceCollection">The service collection to configured.</param>
    public void Configure(IServiceCollection serviceCollection)
    {
        // Transient, so each resolution builds a new factory. The workflow processor and logger
        // provider must be registered elsewhere, or GetRequiredService throws.
        serviceCollection.AddTransient<IFeedbackPathAnalyzerControllerFactory>(provider =>
            new FeedbackPathAnalyzerControllerFactory(
                provider.GetRequiredService<IWorkflowProcessor>(),
                provider.GetRequiredService<IFpaConfiguration>(),
                provider.GetRequiredService<ILoggerProvider>()));

        // As a singleton, the manager keeps the factory resolved on first request for the
        // container's lifetime.
        serviceCollection.AddSingleton<IFeedbackPathAnalyzerManager>(provider =>
            new FeedbackPathAnalyzerManagerImplementation(
                provider.GetRequiredService<IFeedbackPathAnalyzerControllerFactory>(),
                provider.GetRequiredService<ILoggerProvider>()));

        // Needs an ITransformationModelProvider registered elsewhere in the container.
        serviceCollection.AddTransient<IFpaConfiguration>(provider =>
            new FpaConfiguration(
                provider.GetRequiredService<ITransformationModelProvider>()));
    }
}
