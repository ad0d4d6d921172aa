/*
 * Three tests drive the troubleshooting module through its facade and its registered pages. Two of
 * them start the flow at the root with a single completion callback set, step through the pages by
 * running their ReactiveCommands, and check which callback fired and that no view model is left
 * shown; TroubleshootingHost builds their container. The third composes the UI with the services
 * it needs and takes, from the process-wide page mappings, the view models whose pages are in the
 * troubleshooting UI assembly. It then resolves each one and gathers every failure into one
 * message.
 */
using System.Collections.Concurrent;
using System.Reactive.Threading.Tasks;
using System.Reflection;
using System.Windows.Input;
using DryIoc;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ChangeDetection;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
using Syrora.OneApp.Module.Contracts.Troubleshooting;
using Syrora.OneApp.Module.Troubleshooting.Core;
using Syrora.OneApp.Module.Troubleshooting.Core.Models;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;
using Syrora.OneApp.Module.Troubleshooting.UI;

namespace OneApp.Modules.Tests;

public sealed class TroubleshootingUiTests
{
    [Fact]
    public async Task GuidedTroubleshootingLeadsFromTheTopicToItsMostLikelySolutionAndReportsTheRestart()
    {
        using var host = TroubleshootingHost();
        var restarted = false;

        await host.Resolve<ITroubleshootingFacade>().Start(new TroubleshootingParameter(
            new TroubleshootingNotifications(OnFinishedWithRestartHIsAction: () =>
            {
                restarted = true;
                return Task.CompletedTask;
            }),
            TroubleshootingSolution.Root));
        await Run(Assert.IsType<RootTroubleshootingViewModel>(host.CurrentViewModel).GeneralConnectivityCommand);
        var issue = Assert.IsType<TroubleshootingSolutionsGroupViewModel>(host.CurrentViewModel);
        Assert.Equal(TroubleshootingSolutionsGroup.GeneralConnectivityIssues, issue.IssueDescription);
        Assert.Equal(TroubleshootingSolution.RestartYourHearingAids, issue.MostLikelySolution!.Solution);
        Assert.Contains(issue.Solutions!.OtherSolutions, s => s.Solution == TroubleshootingSolution.PairAgainYourHearingAids_Android);
        // Running the most likely solution's command opens the restart page, and confirming the
        // restart ends the flow through the restart callback.
        await Run(issue.MostLikelySolution.Command);
        await Run(Assert.IsType<RestartHearingAidsViewModel>(host.CurrentViewModel).RestartedCommand);

        Assert.True(restarted);
        Assert.Null(host.CurrentViewModel);
    }

    [Fact]
    public async Task GoingBackReturnsToThePreviousStepAndFromTheFirstEndsWithNoAction()
    {
        using var host = TroubleshootingHost();
        var endedWithoutAction = false;

        await host.Resolve<ITroubleshootingFacade>().Start(new TroubleshootingParameter(
            new TroubleshootingNotifications(OnFinishedWithNoAction: () =>
            {
                endedWithoutAction = true;
                return Task.CompletedTask;
            }),
            TroubleshootingSolution.Root));
        await Run(Assert.IsType<RootTroubleshootingViewModel>(host.CurrentViewModel).TvSoundsOffOnCommand);
        // Going back from the solutions group returns to the root without finishing the flow, as
        // the false check shows; going back again from the root ends it with the no-action
        // callback.
        await Run(Assert.IsType<TroubleshootingSolutionsGroupViewModel>(host.CurrentViewModel).GoBackCommand);

        Assert.False(endedWithoutAction);
        await Run(Assert.IsType<RootTroubleshootingViewModel>(host.CurrentViewModel).GoBackCommand);
        Assert.True(endedWithoutAction);
        Assert.Null(host.CurrentViewModel);
    }

    [Fact]
    public void TroubleshootingUiCompositionRegistersViewModelsThatResolveFromTheContainer()
    {
        using var host = new AppHost(withModuleUi: true);
        _ = new HearingAidsOnThePhone(host);
        Syrora.OneApp.Lib.UI.UiComposition.Configure(host.Container);
        Syrora.OneApp.Module.ReusableBlocks.Core.ReusableBlocksCoreComposition.Configure(host.Container);
        TroubleshootingComposition.Configure(host.Container);

        // The mappings field is private and static, so it is read by reflection. Each key is a
        // view model type and each value is its page type, which is why the assembly is matched on
        // the value.
        var mappings = (ConcurrentDictionary<Type, Type>)typeof(RegistratorViewExtensions)
            .GetField("ViewViewModelMappings", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        var viewModels = mappings
            .Where(mapping => mapping.Value.Assembly == typeof(TroubleshootingComposition).Assembly)
            .Select(mapping => mapping.Key)
            .ToList();
        // The page map is process-wide: the other composition tests must not meet these pages in their containers.
        foreach (var viewModel in viewModels)
            mappings.TryRemove(viewModel, out _);
        // The mappings are removed before anything is resolved, so a failing resolution still
        // leaves no pages behind for other tests; the list copied by ToList keeps the types to
        // resolve.
        var failures = new List<string>();
        foreach (var viewModel in viewModels)
        {
            try
            {
                Assert.NotNull(host.Container.Resolve(viewModel));
            }
            catch (Exception e)
            {
                // Keeping only the first line of the innermost exception's message gives one short
                // reason per view model in the single assertion below.
                failures.Add(viewModel.Name + ": " + e.GetBaseException().Message.Split('\n')[0]);
            }
        }

        Assert.True(failures.Count == 0, string.Join("\n", failures));
        // The count fixes the number of troubleshooting pages, so adding or dropping a page fails
        // here even when every view model resolves.
        Assert.Equal(39, viewModels.Count);
    }

    /// <summary>The troubleshooting core on the app's services, the phone's Bluetooth and the HAL wrapper over the instrument stand-in.</summary>
    private static AppHost TroubleshootingHost()
    {
        // The host is returned undisposed; each caller owns it through its using declaration.
        var host = new AppHost();
        _ = new HearingAidsOnThePhone(host);
        TroubleshootingComposition.Configure(host.Container);
        return host;
    }

    private static Task Run(ICommand command) =>
        ((ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>)command).Execute().ToTask();
}
