/*
 * Registers the core dump manager and its metadata parser as singletons in a dependency injection
 * container. The manager's factory runs on first resolution and pulls its dependencies from the
 * container.
 */
using Syrora.MpHal.ChipService;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HiidTransformationEngine;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.WorkflowProcessor;
using Microsoft.Extensions.DependencyInjection;


namespace Syrora.MpHal.CoreDumpManager.Composition
{
    public sealed class ContainerConfiguration
    {
        public void Configure(IServiceCollection serviceCollection) 
        {
            // The model provider, transformation engine and parser are required, so resolving the
            // manager throws if any of them is unregistered.
            serviceCollection.AddSingleton<ICoreDumpManager>(
            provider =>
            {
                var coreDumpModelProvider = provider.GetRequiredService<ICoreDumpModelProvider>();
                var hearingInstrumentCore = provider.GetRequiredService<IHiidTransformationEngine>();
                // GetService returns null when nothing is registered, so the workflow processor,
                // chip service and logger may reach the constructor as null.
                var workflowProcessor = provider.GetService<IWorkflowProcessor>();
                var chipService = provider.GetService<IChipService>();
                var coredumpMetaDataParser = provider.GetRequiredService<CoreDumpMetaDataParser>();
                var logger = provider.GetService<ILogger<CoreDumpManagerImplementation>>();
                return new CoreDumpManagerImplementation(coreDumpModelProvider, hearingInstrumentCore, workflowProcessor, chipService, coredumpMetaDataParser, logger);
            });

            // Registering the parser after the manager still works, because the manager's factory
            // resolves it only when first requested.
            serviceCollection.AddSingleton(_ =>
            {
                return new CoreDumpMetaDataParser();
            });
        }
    }
}
