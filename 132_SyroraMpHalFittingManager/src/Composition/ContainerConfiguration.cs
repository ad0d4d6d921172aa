using Syrora.MpHal.ChipService;
using Syrora.MpHal.EffectsTransformationEngine;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.HiidTransformationEngine;
using Syrora.MpHal.ProdRegsTransformationEngine;
using Syrora.MpHal.WorkflowProcessor;
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.MpHal.FittingManager.Composition
{
    /// <summary>
    /// Helper class to have a composition root, but not glob the Ioc/di container in all classes.
    /// </summary>
    public sealed class ContainerConfiguration
    {
        /// <summary>
        /// Add dependencies for <see cref="FittingManager"/>.
        /// Dependencies will be outsied this class.
        /// </summary>
        public void Configure(IServiceCollection serviceCollection)
        {
            // Registered as a singleton built from the container's services; every listed
            // dependency must be registered elsewhere or resolution throws on first use.
            serviceCollection.AddSingleton<IFittingManager>(provider => new FittingManager(
                provider.GetRequiredService<IProdRegsTransformationEngine>(),
                provider.GetRequiredService<IEffectsTransformationEngine>(),
                provider.GetRequiredService<IChipService>(),
                provider.GetRequiredService<IRuntimeModelProvider>(),
                provider.GetRequiredService<ILoggerProvider>(),
                provider.GetRequiredService<IWorkflowProcessor>(),
                provider.GetRequiredService<IHiidTransformationEngine>(),
                provider.GetRequiredService<ITransformationModelProvider>(),
                provider.GetRequiredService<IHiidDataUpdater>()));
        }
    }
}
