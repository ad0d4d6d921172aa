/*
 * Drives the pairing module through its screens, with the phone and hearing aids set up by
 * HearingAidsOnThePhone. The first test walks from the start screen through the battery check, the
 * restart, companion not found, confirmation and connection. It then checks that the session
 * activates the left aid and that the aid is bonded. The second test starts with Bluetooth off and
 * expects the flow to reach the battery check once the turn-on screen's command runs. The helpers
 * cast commands to ReactiveCommand so they can be awaited, and poll the current view model every
 * 50 ms for up to about thirty seconds.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using System.Windows.Input;
using DryIoc;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiValidation;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ChangeDetection;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Location;
using Syrora.OneApp.Module.Contracts.PairingFlow;
using Syrora.OneApp.Module.PairingFlow.Core;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.AndroidFlow;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.Context;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.SharedFlow;

using OneApp.Libs.Tests;

namespace OneApp.Modules.Tests;

public sealed class PairingJobTests
{
    [Fact]
    public async Task NewHearingAidsAreDetectedConfirmedAndConnectedThroughThePairingFlow()
    {
        using var host = new AppHost();
        var aids = new HearingAidsOnThePhone(host);
        // A remote control is attached to the phone's device with a single entry keyed 0 and the
        // given volume ranges; the instance itself is not kept.
        _ = new HearingInstrument.StandIn.HearingInstrumentRemoteControl(aids.Device, new Dictionary<int, (byte, string, bool, bool)> { [0] = (1, "General", false, true) },
            mainRange: (0, 20), streamingRange: (-6, 6), tinnitusRange: (-10, 0));
        // The pairing module as the app composes it (051 with its core 088): its pages on the app's navigation.
        Syrora.OneApp.Module.PairingFlow.UI.PairingFlowComposition.Configure(host.Container);
        // The pairing flow's routing leads to troubleshooting (not taken here).
        Syrora.OneApp.Module.Troubleshooting.Core.TroubleshootingCoreComposition.Configure(host.Container);
        // Location is registered as granted and enabled, so the flow's location checks pass.
        host.Container.RegisterInstance<ILocationInfo>(new PhoneLocation());
        host.StartServices();
        await aids.StartSessionAsync();
        var finished = false;

        // The finished callback sets a flag, which is asserted after the last screen's continue
        // command.
        await host.Resolve<IPairingFlowFacade>().Start(new PairingFlowCallbacks(() =>
        {
            finished = true;
            return Task.CompletedTask;
        }));
        // The first three screens must already be current after each awaited command, so Current
        // asserts their type directly instead of polling.
        await Run(Current<PairWithHearingAidsViewModel>(host).PairNowCommand);
        await Run(Current<CheckTheBatteriesViewModel>(host).OnUnderstandCommand);
        await Run(Current<RestartHearingAidsViewModel>(host).GoNextCommand);
        // One aid is next to the phone: the flow tells its companion was not found; the user continues with the one.
        var alone = await Eventually(() => host.CurrentViewModel as CompanionNotFoundViewModel);
        Assert.True(alone.IsOnlyLeftHiDetected);
        await Run(alone.ContinueCommand);
        var confirm = await Eventually(() => host.CurrentViewModel as ConfirmHearingAidsViewModel);
        await Run(confirm.OnAgreeCommand);
        var connecting = await Eventually(() => host.CurrentViewModel as ConnectingToHearingAidsViewModel);
        // Waits until pairing ends with only the left aid connected, matching the single aid found
        // earlier.
        await Eventually(() => connecting.PairingResult == PairingResult.OnlyLeftSuccess ? connecting : null);
        await Run(connecting.ContinueCommand);

        Assert.True(finished);
        // As the flow ends the session goes interactive: the remote control activates the aid.
        var state = await host.Resolve<ISessionStateTracker>().FirstAsync(s => s.LeftConnectionStatus is ActivatedStatus).ToTask().WaitAsync(TimeSpan.FromSeconds(30));
        Assert.Equal((HalInstrumentModel.GapDeviceName, "20264711"), (state.SelectedHearingInstruments.Left.Name, state.SelectedHearingInstruments.Left.IdentificationData.SerialNumber));
        // The left aid's port must be bonded on the phone's Bluetooth medium.
        Assert.True(await aids.Models.Medium.IsInstrumentBondedAsync(null, state.SelectedHearingInstruments.Left.Port));
    }

    [Fact]
    public async Task PairingWithThePhonesBluetoothOffGoesOnOnceItIsTurnedOn()
    {
        using var host = new AppHost();
        var aids = new HearingAidsOnThePhone(host);
        Syrora.OneApp.Module.PairingFlow.UI.PairingFlowComposition.Configure(host.Container);
        Syrora.OneApp.Module.Troubleshooting.Core.TroubleshootingCoreComposition.Configure(host.Container);
        host.Container.RegisterInstance<ILocationInfo>(new PhoneLocation());
        host.StartServices();
        await aids.StartSessionAsync();
        // Bluetooth is switched off after the session starts but before the flow, so the flow's
        // first step finds it off.
        aids.Phone.SetBluetooth(false);

        await host.Resolve<IPairingFlowFacade>().Start(new PairingFlowCallbacks(() => Task.CompletedTask));
        await Run(Current<PairWithHearingAidsViewModel>(host).PairNowCommand);
        var turnOn = await Eventually(() => host.CurrentViewModel as Syrora.OneApp.Module.ReusableBlocks.Core.Bluetooth.TurnBluetoothOn.TurnBluetoothOnViewModel);
        // Turning Bluetooth on from this screen lets the flow go on; reaching the battery check
        // shows that it resumed.
        await Run(turnOn.TurnItOnCommand);

        await Eventually(() => host.CurrentViewModel as CheckTheBatteriesViewModel);
    }

    private static T Current<T>(AppHost host) => Assert.IsType<T>(host.CurrentViewModel);

    /// <summary>
    /// Commands are exposed as ICommand; casting to ReactiveCommand&lt;Unit, Unit&gt; lets the test
    /// await completion, and a command of any other type throws InvalidCastException.
    /// </summary>
    private static Task Run(ICommand command) =>
        ((ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>)command).Execute().ToTask();

    /// <summary>
    /// Polls every 50 ms for up to 600 attempts, about thirty seconds, and returns the first
    /// non-null probe result; otherwise it throws TimeoutException naming the expected type.
    /// </summary>
    private static async Task<T> Eventually<T>(Func<T?> probe) where T : class
    {
        for (var attempt = 0; attempt < 600; attempt++)
        {
            if (probe() is { } found)
                return found;
            await Task.Delay(50);
        }

        throw new TimeoutException($"{typeof(T).Name} not reached");
    }
}
