/*
 * Builds an app host with module UI, composes Lib.UI and the hearing-fitness UI, then reads the
 * process-wide view-to-view-model map by reflection to pick the view models whose views live in
 * the hearing-fitness UI assembly. Each of them is then resolved from this host's container.
 * Failures are collected instead of thrown, so one run reports every broken registration.
 */
using System.Collections.Concurrent;
using System.Reflection;
using DryIoc;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ChangeDetection;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
using Syrora.OneApp.Module.HearingFitness.UI;

namespace OneApp.Modules.Tests;

public sealed class HearingFitnessUiCompositionTests
{
    [Fact]
    public void HearingFitnessUiCompositionRegistersViewModelsThatResolveFromTheContainer()
    {
        using var host = new AppHost(withModuleUi: true);
        // The phone's services, its Bluetooth and the HAL wrapper over the instrument stand-in.
        _ = new HearingAidsOnThePhone(host);
        // Lib.UI's composition is configured before the module's, in the same container the view
        // models are later resolved from.
        Syrora.OneApp.Lib.UI.UiComposition.Configure(host.Container);
        HearingFitnessComposition.Configure(host.Container);

        // The map is keyed by view model with the view type as value, so filtering on the value's
        // assembly selects pages of the hearing-fitness UI assembly and keeps their view-model
        // keys.
        var mappings = (ConcurrentDictionary<Type, Type>)typeof(RegistratorViewExtensions)
            .GetField("ViewViewModelMappings", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        // ToList takes a snapshot, because entries are removed from the dictionary next while the
        // list is still needed for resolving.
        var viewModels = mappings
            .Where(mapping => mapping.Value.Assembly == typeof(HearingFitnessComposition).Assembly)
            .Select(mapping => mapping.Key)
            .ToList();
        // The page map is process-wide: the other composition tests must not meet these pages in their containers.
        foreach (var viewModel in viewModels)
            mappings.TryRemove(viewModel, out _);
        var failures = new List<string>();
        foreach (var viewModel in viewModels)
        {
            try
            {
                Assert.NotNull(host.Container.Resolve(viewModel));
            }
            catch (Exception e)
            {
                // Only the innermost exception's first message line is kept, so a long resolution
                // trace becomes one line per view model in the assertion message.
                failures.Add(viewModel.Name + ": " + e.GetBaseException().Message.Split('\n')[0]);
            }
        }

        Assert.True(failures.Count == 0, string.Join("\n", failures));
        // The count catches a page dropped from the composition, which the failure check alone
        // would let pass.
        Assert.Equal(7, viewModels.Count);
    }
}
