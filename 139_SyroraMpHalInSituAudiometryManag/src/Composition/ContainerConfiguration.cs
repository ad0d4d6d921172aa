/*
 * Registers the manager, the event callback handler and the controller factory with the dependency
 * injection container. Each is built by a lambda that resolves its dependencies only when first
 * requested, so the order of registration does not matter.
 */
namespace Syrora.MpHal.InSituAudiometryManager.Composition;

using Syrora.MpHal.ChipService;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.WorkflowProcessor;
using Microsoft.Extensions.DependencyInjection;

/// <summary>
/// The InSituAudiometryManager ContainerConfiguration class.
/// </summary>
public sealed class ContainerConfiguration
{
    /// <summary>
    /// Configures the InSituAudiometryManager Container.
    /// </summary>
    /// <param name="serviceCollection">The interface for <see cref="IServiceCollection"/>.</param>
    public void Configure(IServiceCollection serviceCollection)
    {
        serviceCollection.AddSingleton<IInSituAudiometryManager>(provider => new InSituAudiometryManager(
            provider.GetRequiredService<IInSituControllerFactory>(),
            provider.GetRequiredService<IInSituEventCallbackHandler>(),
            provider.GetRequiredService<ILogger<InSituAudiometryManager>>()));

        // One handler instance is shared: the manager and every controller the factory creates
        // receive the same singleton, so status changes raised by controllers reach whoever
        // subscribed to it.
        serviceCollection.AddSingleton<IInSituEventCallbackHandler>(provider => new InSituEventCallbackHandler(provider.GetRequiredService<ILogger<InSituEventCallbackHandler>>()));
        serviceCollection.AddTransient<IInSituControllerFactory>(provider => new InSituControllerFactory(
            provider.GetRequiredService<IWorkflowProcessor>(),
            provider.GetRequiredService<IChipService>(),
            provider.GetRequiredService<IInSituEventCallbackHandler>(),
            provider.GetRequiredService<ILoggerProvider>()));
    }
}
