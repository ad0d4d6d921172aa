/*
 * Registers the workflow processor's services with a Microsoft dependency-injection container
 * through factory lambdas, so constructor arguments are resolved only when a service is first
 * requested and registration order does not affect resolution. Three activity invokers are
 * registered under IActivityInvoker, and the singleton WorkflowProcessorImplementation receives
 * them as one enumerable in registration order. GenericActionManager reaches them through that
 * processor. Dependencies fetched with GetRequiredService but not registered in this class, such
 * as IActionModelProvider or the logger types, make resolution throw unless the collection already
 * contains them.
 */
using Syrora.MpHal.ChipService;
using Syrora.MpHal.EffectsTransformationEngine;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.MetaxRuntimeModel.Uda;
using Syrora.MpHal.WorkflowProcessor.Uda;
using Syrora.MpHal.WorkflowProcessor.Uda.HelperProvider;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.LoggingInterface;
using System.Collections.Generic;

namespace Syrora.MpHal.WorkflowProcessor.Composition;

public sealed class ContainerConfiguration
{
    public void Configure(IServiceCollection serviceCollection)
    {
        // ActionActivityInvoker is transient and registered twice, here and as IActionProvider, so
        // each resolution builds a separate instance. IChipService is optional for it and may
        // arrive null.
        serviceCollection.AddTransient<IActivityInvoker>(provider => new ActionActivityInvoker(
            provider.GetRequiredService<IUdaConnectionContextFactory>(),
            provider.GetService<IChipService>(),
            provider.GetRequiredService<IActionCollectionFactory>(),
            provider.GetRequiredService<IUdaHelperProvider>(),
            provider.GetRequiredService<ILoggerProvider>()));

        serviceCollection.AddTransient<IActionProvider>(provider => new ActionActivityInvoker(
            provider.GetRequiredService<IUdaConnectionContextFactory>(),
            provider.GetService<IChipService>(),
            provider.GetRequiredService<IActionCollectionFactory>(),
            provider.GetRequiredService<IUdaHelperProvider>(),
            provider.GetRequiredService<ILoggerProvider>()));

        // As a singleton, this factory is shared by every invoker and definition provider.
        serviceCollection.AddSingleton<IActionCollectionFactory>(provider => new ActionCollectionFactory(
            provider.GetRequiredService<IActionModelProvider>(),
            provider.GetRequiredService<ILoggerProvider>()));

        // Unlike the invokers, this provider requires IChipService, so resolving it throws if none
        // is registered.
        serviceCollection.AddTransient<IActionDefinitionProvider>(provider => new ActionDefinitionProvider(
            provider.GetRequiredService<IChipService>(),
            provider.GetRequiredService<IActionCollectionFactory>()));

        serviceCollection.AddTransient<IActivityInvoker>(provider => new ChipActivityInvoker(
            provider.GetService<IChipService>(),
            provider.GetRequiredService<ILogger<ChipActivityInvoker>>()));

        serviceCollection.AddTransient<IActivityInvoker>(provider => new EffectsActivityInvoker(
            provider.GetService<IChipService>(),
            provider.GetRequiredService<IEffectsTransformationEngine>(),
            provider.GetRequiredService<ILogger<EffectsActivityInvoker>>()));

        serviceCollection.AddTransient<IGenericActionManager>(provider => new GenericActionManager(
            provider.GetRequiredService<IWorkflowProcessor>(),
            provider.GetRequiredService<IActionDefinitionProvider>(),
            provider.GetRequiredService<ILogger<GenericActionManager>>()));
        
        // As a singleton, the processor resolves the transient invokers once and keeps them for
        // the container's lifetime. A single GetService<IActivityInvoker> call would instead yield
        // only the last registration, EffectsActivityInvoker.
        serviceCollection.AddSingleton<IWorkflowProcessor>(provider => new WorkflowProcessorImplementation(
            provider.GetRequiredService<IEnumerable<IActivityInvoker>>(),
            provider.GetRequiredService<ILogger<WorkflowProcessorImplementation>>()));

        serviceCollection.AddTransient<IUdaHelperCollectionFactory>(provider => new UdaHelperCollectionFactory(
            provider.GetRequiredService<ILogger<UdaHelperCollectionFactory>>(),
            provider.GetRequiredService<IActionModelProvider>(),
            provider.GetRequiredService<IUdaWorkflowFactory>()));

        // Because this is transient, each ActionActivityInvoker gets its own UdaHelperProvider and
        // therefore its own helper cache.
        serviceCollection.AddTransient<IUdaHelperProvider>(provider => new UdaHelperProvider(
            provider.GetRequiredService<IUdaContextFactory>(),
            provider.GetRequiredService<IUdaHelperCollectionFactory>(),
            provider.GetRequiredService<IUdaFunctionExecutorFactory>(),
            provider.GetRequiredService<ILoggerProvider>()
        ));

        ConfigureUda(serviceCollection);
    }

    public void ConfigureUda(IServiceCollection serviceCollection)
    {
        serviceCollection.AddTransient<IUdaConnectionContextFactory>(_ => new UdaConnectionContextFactory());
    }
}
