/*
 * Runs the Android pair-again troubleshooting step from start to finish. A hearing instrument
 * remote control with one program is put on the phone's device, and the troubleshooting UI
 * composition and the Android page are registered. The aids are then paired and activated, and the
 * flow is started at that solution. The test runs the page's unpair command and then the
 * pair-again command of the bottom sheet that follows. It checks that the unpair-finished callback
 * ran, that no view model is left shown and that the left aid's port is among the phone's unpaired
 * devices.
 */
using System.Reactive.Threading.Tasks;
using System.Windows.Input;
using DryIoc;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Module.Contracts.Troubleshooting;
using Syrora.OneApp.Module.Troubleshooting.Core;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.PairAgainHearingAids;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.PairAgainHearingAids.Android;

namespace OneApp.Modules.Tests;

public sealed class TroubleshootingJobTests
{
    [Fact]
    public async Task PairAgainStepUnpairsTheAidsAndHandsOverToPairing()
    {
        using var host = new AppHost();
        var aids = new HearingAidsOnThePhone(host);
        _ = new HearingInstrument.StandIn.HearingInstrumentRemoteControl(aids.Device, new Dictionary<int, (byte, string, bool, bool)> { [0] = (1, "General", false, true) },
            mainRange: (0, 20), streamingRange: (-6, 6), tinnitusRange: (-10, 0));
        // The troubleshooting module as the app composes it (059 with its core 058): its pages on the app's navigation.
        Syrora.OneApp.Module.Troubleshooting.UI.TroubleshootingComposition.Configure(host.Container);
        // The Android page of the step, registered as 059's composition registers it on Android (RegisterPlatformDependencies).
        Syrora.OneApp.Lib.UI.Navigation.Extensions.RegistratorViewExtensions.RegisterPage<Syrora.OneApp.Module.Troubleshooting.UI.Views.Android.PairAgainHearingAidsToDevicePage, PairAgainHearingAidsToDeviceViewModel>(host.Container);
        host.StartServices();
        await aids.PairAndActivateAsync();
        // The port is read after pairing and activation, once the session has selected
        // instruments; it is the value the unpair must add to the phone's unpaired list.
        var port = host.Resolve<Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ISessionStateTracker>().CurrentState.SelectedHearingInstruments.Left.Port;
        var pairingStarted = false;

        await host.Resolve<ITroubleshootingFacade>().Start(new TroubleshootingParameter(
            new TroubleshootingNotifications(OnFinishedWithUnpairAction: () =>
            {
                pairingStarted = true;
                return Task.CompletedTask;
            }),
            TroubleshootingSolution.PairAgainYourHearingAids_Android));
        // Assert.IsType both checks which page the flow navigated to and casts it, so each command
        // runs on the page actually shown.
        await Run(Assert.IsType<PairAgainHearingAidsToDeviceViewModel>(host.CurrentViewModel).UnpairCommand);
        await Run(Assert.IsType<PairAgainHearingAidsToDeviceBottomSheetViewModel>(host.CurrentViewModel).PairAgain);

        Assert.True(pairingStarted);
        Assert.Null(host.CurrentViewModel);
        // The mapping of the Android page is removed by hand at the end, so this cleanup does not
        // run if an assertion above fails.
        Assert.Contains(port, aids.Phone.UnpairedDevices);
        // The page mappings are process-wide: the troubleshooting composition test counts the module's own.
        ((System.Collections.Concurrent.ConcurrentDictionary<Type, Type>)typeof(Syrora.OneApp.Lib.UI.Navigation.Extensions.RegistratorViewExtensions)
            .GetField("ViewViewModelMappings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!.GetValue(null)!)
            .TryRemove(typeof(PairAgainHearingAidsToDeviceViewModel), out _);
    }

    /// <summary>
    /// The cast requires a ReactiveCommand that takes and returns Unit, and throws for any other
    /// command. Awaiting its Execute observable as a task lets the test wait until the command has
    /// finished.
    /// </summary>
    private static Task Run(ICommand command) =>
        ((ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>)command).Execute().ToTask();
}
