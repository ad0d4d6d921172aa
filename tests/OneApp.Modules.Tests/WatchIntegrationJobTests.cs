/*
 * Tests the watch integration module on an AppHost that also holds the hearing aids on the phone
 * and the remote control core. Host builds that container and registers the phone's remote
 * microphone by loading an internal type by name from the mobile device assembly. The tests check
 * three things: that the composition resolves each intent handler and tracker, that a refresh
 * intent from the watch pushes one timestamp to the date tracker, and that volume and mute intents
 * sent as JSON reach the instrument's main volume.
 */
using System.Reactive.Linq;
using DryIoc;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.WatchIntegration.Contracts;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Trackers;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume;
using Syrora.OneApp.Module.WatchIntegration.Core;
using Syrora.OneApp.Module.WatchIntegration.Core.Encoding;
using Syrora.OneApp.Module.WatchIntegration.Core.Logs;
using Syrora.OneApp.Module.WatchIntegration.Core.Program;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Trackers;
using Syrora.OneApp.Module.WatchIntegration.Core.WatchIntents;

namespace OneApp.Modules.Tests;

public sealed class WatchIntegrationJobTests
{
    /// <summary>
    /// Discards the phone for tests that need only the container.
    /// </summary>
    private static AppHost Host() => Host(out _);

    private static AppHost Host(out HearingAidsOnThePhone phone)
    {
        var host = new AppHost();
        // The HAL wrapper (026) over the instrument stand-in gives the remote control services; the remote control's
        // core (053, as the app's remote control composition adds it) tracks which volume the phone controls.
        phone = new HearingAidsOnThePhone(host);
        Syrora.OneApp.Module.RemoteControl.Core.RemoteControlCoreComposition.Configure(host.Container);
        // Both compositions run before the microphone registration below, so its Replace option
        // overrides any microphone manager they registered. Passing true to GetType makes a
        // missing internal type throw while the host is built.
        WatchIntegrationComposition.Configure(host.Container);
        // The phone's remote microphone the handlers and trackers take, as 030's Android composition registers it (its
        // EmptyMicrophoneManager, internal to 030).
        host.Container.Register(typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone.IRemoteMicrophoneManager),
            typeof(Syrora.OneApp.Lib.MobileDevice.MobileDeviceComposition).Assembly.GetType("Syrora.OneApp.Lib.MobileDevice.RemoteMicrophone.EmptyMicrophoneManager", true),
            ifAlreadyRegistered: IfAlreadyRegistered.Replace);
        return host;
    }

    [Fact]
    public void WatchIntegrationCompositionRegistersServicesThatResolveFromTheContainer()
    {
        using var host = Host();

        Assert.NotNull(host.Resolve<IWatchEncoder>());
        Assert.NotNull(host.Resolve<IWatchIntentDispatcher>());
        Assert.IsType<AddLogIntentHandler>(host.Resolve<IWatchIntentHandler<AddLogRequest>>());
        Assert.NotNull(host.Resolve<IWatchIntentHandler<ChangeProgramRequest>>());
        Assert.NotNull(host.Resolve<IWatchIntentHandler<ChangeSoundBoosterRequest>>());
        Assert.NotNull(host.Resolve<IWatchIntentHandler<DisableRemoteMicRequest>>());
        Assert.IsType<RefreshWatchStateIntentHandler>(host.Resolve<IWatchIntentHandler<RefreshWatchAppStateRequest>>());
        Assert.NotNull(host.Resolve<IWatchTracker<WatchProgram>>());
        Assert.NotNull(host.Resolve<IWatchTracker<WatchRemoteMic>>());
        Assert.NotNull(host.Resolve<IWatchTracker<WatchSoundBooster>>());
        Assert.NotNull(host.Resolve<IWatchTracker<WatchBatteryLevel>>());
        Assert.NotNull(host.Resolve<IWatchTracker<WatchInstrumentsState>>());
        // One object serves as the tracker for both main and streaming watch volume, and the date
        // tracker is the same object as the refresh trigger.
        Assert.Same(host.Resolve<IWatchTracker<MainWatchVolume>>(), host.Resolve<IWatchTracker<StreamingWatchVolume>>());
        Assert.Same(host.Resolve<IWatchTracker<DateTime>>(), host.Resolve<ITriggerWatchRefresh>());
    }

    [Fact]
    public async Task RefreshRequestFromTheWatchTriggersAnAppStateRefreshAtTheCurrentTime()
    {
        using var host = Host();
        var refreshes = new List<DateTime>();
        // Subscribing before the dispatch ensures the refresh it causes is collected.
        using var subscription = host.Resolve<IWatchTracker<DateTime>>().Subscribe(refreshes.Add);
        var before = host.Resolve<IDateTimeProvider>().GetCurrent();

        // The watch sends the refresh intent (no payload) as a number.
        await host.Resolve<IWatchIntentDispatcher>().DispatchIntent((int)IntentType.RequestRefresh, "");

        // Assert.Single also fails when the dispatch produced no refresh or more than one.
        var refreshedAt = Assert.Single(refreshes);
        // The refresh time must lie between the clock read before the dispatch and a second read
        // here, so it was taken at dispatch time.
        Assert.InRange(refreshedAt, before, host.Resolve<IDateTimeProvider>().GetCurrent());
    }

    [Fact]
    public async Task VolumeAndMuteFromTheWatchReachTheHearingAid()
    {
        using var host = Host(out var phone);
        // The aid has one program at index 0, and the test reads its Main value as a (volume,
        // muted) pair.
        var aid = new HearingInstrument.StandIn.HearingInstrumentRemoteControl(phone.Device,
            new Dictionary<int, (byte, string, bool, bool)> { [0] = (1, "General", false, true) }, mainRange: (0, 20), streamingRange: (-6, 6), tinnitusRange: (-10, 0));
        host.StartServices();
        await phone.PairAndActivateAsync();
        var volume = host.Resolve<Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.IVolumeManager>();
        // Waits up to about five seconds for the left aid's main maximum to report 20, the upper
        // end of mainRange, so that no volume intent is sent before the range is known.
        for (var wait = 0; wait < 250 && volume.CurrentMain?.Left?.Maximum != 20; wait++)
            await Task.Delay(20);
        var dispatcher = host.Resolve<IWatchIntentDispatcher>();

        // The watch sets its surroundings volume (both sides), then mutes it.
        await dispatcher.DispatchIntent((int)IntentType.ChangeVolume, "{\"timestamp\":1765670000000,\"programId\":\"0\",\"volumeSource\":0,\"side\":2,\"newValue\":9}");
        Assert.Equal((9, false), aid.Main);
        // The mute intent leaves the volume at 9 and sets only the muted flag.
        await dispatcher.DispatchIntent((int)IntentType.ChangeMute, "{\"timestamp\":1765670001000,\"programId\":\"0\",\"volumeSource\":0,\"side\":2,\"newValue\":true}");
        Assert.Equal((9, true), aid.Main);
    }
}
