/*
 * Registers the utility manager with a Microsoft dependency injection service collection, using a
 * factory that takes its workflow processor, chip service and typed logger from the provider.
 */
using System.Diagnostics.CodeAnalysis;
using Syrora.MpHal.WorkflowProcessor;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.LoggingInterface;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.UtilityManager;

namespace Syrora.MpHal.UtilityManager.Composition;

/// <summary>
/// Configures the dependency injection(DI) container
/// including:
///   - domain interfaces
///   - domain implementations
///   - utility services (e.g. logging)
/// </summary>
[ExcludeFromCodeCoverage]
public sealed class ContainerConfiguration
{
    /// <summary>
    /// Only adds registrations, so it must run before the service provider is built.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public void Configure(IServiceCollection serviceCollection)
    {
        // Transient, so each resolution builds a new instance; GetRequiredService throws at
        // resolution time if any dependency is not registered.
        serviceCollection.AddTransient<IUtilityManager>(provider => new UtilityManagerImplementation(
            provider.GetRequiredService<IWorkflowProcessor>(),
            provider.GetRequiredService<IChipService>(),
            provider.GetRequiredService<Syrora.MpHal.LoggingInterface.ILogger<UtilityManagerImplementation>>()));

    }
}
