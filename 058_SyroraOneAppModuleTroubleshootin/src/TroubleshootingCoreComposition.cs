/*
 * Registers the troubleshooting core types in the DryIoc container.
 */
using DryIoc;
using Syrora.OneApp.Module.Contracts.Troubleshooting;
using Syrora.OneApp.Module.Troubleshooting.Core.Configuration;
using Syrora.OneApp.Module.Troubleshooting.Core.Navigation;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.PairAgainHearingAids;

namespace Syrora.OneApp.Module.Troubleshooting.Core;

public static class TroubleshootingCoreComposition
{
    public static void Configure(IRegistrator registrator)
    {
        // One singleton behind three interfaces lets the facade, flow and alert bar mode share
        // state. Separate registrations would give the screens an alert bar mode that Start never
        // set.
        registrator.RegisterMany(
            new[] { typeof(ITroubleshootingFlow), typeof(ITroubleshootingFacade), typeof(ITroubleshootingAlertBarRunMode) },
            typeof(TroubleshootingFlow), Reuse.Singleton);
        registrator.Register<IPairAgainHearingAidsToDeviceFlow, PairAgainHearingAidsToDeviceFlow>(Reuse.Singleton);
        registrator.Register<TroubleshootingSolutionDecorators>();
    }
}
