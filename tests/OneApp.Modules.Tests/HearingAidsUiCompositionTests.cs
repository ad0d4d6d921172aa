using System.Collections.Concurrent;
using System.Reflection;
using DryIoc;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ChangeDetection;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
using Syrora.OneApp.Module.HearingAids.Core.HearingAids.Overview;
using Syrora.OneApp.Module.HearingAids.UI;

namespace OneApp.Modules.Tests;

public sealed class HearingAidsUiCompositionTests
{
    /// <summary>
    /// The phone's location (030's is Android platform code that does not build here): an absent service. The HAL wrapper (026) runs over the instrument stand-in; the pairing, troubleshooting and
    /// firmware update modules are composed.
    /// </summary>
    private static readonly Type[] NotBuildableHere =
    {
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Location.ILocationInfo),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Location.ILocationTracker),
    };

    [Fact]
    public async Task HearingAidsUiCompositionRegistersViewModelsThatResolveFromTheContainer()
    {
        using var host = new AppHost(withModuleUi: true);
        var aids = new HearingAidsOnThePhone(host);
        _ = new HearingInstrument.StandIn.HearingInstrumentRemoteControl(aids.Device, new Dictionary<int, (byte, string, bool, bool)> { [0] = (1, "General", false, true) },
            mainRange: (0, 20), streamingRange: (-6, 6), tinnitusRange: (-10, 0));
        Syrora.OneApp.Lib.UI.UiComposition.Configure(host.Container);
        Syrora.OneApp.Module.ReusableBlocks.Core.ReusableBlocksCoreComposition.Configure(host.Container);
        HearingAidsComposition.Configure(host.Container);
        // The modules the hearing aids pages start: firmware update, pairing and troubleshooting.
        Syrora.OneApp.Module.WFU.Core.Composition.WfuCoreComposition.Configure(host.Container);
        Syrora.OneApp.Module.PairingFlow.Core.PairingFlowCoreComposition.Configure(host.Container);
        Syrora.OneApp.Module.Troubleshooting.Core.TroubleshootingCoreComposition.Configure(host.Container);
        foreach (var service in NotBuildableHere)
            host.Container.RegisterInstance(service, AbsentService.Create(service), IfAlreadyRegistered.Replace);
        // The aid is paired and activated: the tap control page leaves at once when no aid is.
        host.StartServices();
        await aids.PairAndActivateAsync();

        var mappings = (ConcurrentDictionary<Type, Type>)typeof(RegistratorViewExtensions)
            .GetField("ViewViewModelMappings", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        var viewModels = mappings
            .Where(mapping => mapping.Value.Assembly == typeof(HearingAidsComposition).Assembly)
            .Select(mapping => mapping.Key)
            .Append(typeof(HearingAidsOverviewViewModel))
            .ToList();
        // The page map is process-wide: the other composition tests must not meet these pages in their containers.
        foreach (var viewModel in viewModels)
            mappings.TryRemove(viewModel, out _);
        var failures = new List<string>();
        foreach (var viewModel in viewModels)
        {
            try
            {
                // Resolved on the main thread, as the navigation builds a page's view model (its toggles are added there), and
                // disposed as the navigation disposes a removed page's view model (the map's polls the aids' signal strength until then).
                var resolved = AppHost.OnMainThread(() => host.Container.Resolve(viewModel));
                Assert.NotNull(resolved);
                AppHost.OnMainThread(() => { (resolved as IDisposable)?.Dispose(); return true; });
            }
            catch (Exception e)
            {
                failures.Add(viewModel.Name + ": " + e.GetBaseException().Message.Split('\n')[0]);
            }
        }

        Assert.True(failures.Count == 0, string.Join("\n", failures));
        Assert.Equal(10, viewModels.Count);
    }
}
