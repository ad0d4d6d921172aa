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
    /// The phone's remote microphone the handlers and trackers take (030 registers it on Android only): an absent service.
    /// </summary>
    private static readonly Type[] NotBuildableHere =
    {
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone.IRemoteMicrophoneManager),
    };

    /// <summary>
    /// The volume and mute intent handlers the dispatcher takes: no part implements them yet.
    /// </summary>
    private static readonly Type[] NotWrittenYet =
    {
        typeof(IWatchIntentHandler<ChangeVolumeRequest>),
        typeof(IWatchIntentHandler<ChangeMuteRequest>),
    };

    private static AppHost Host()
    {
        var host = new AppHost();
        // The HAL wrapper (026) over the instrument stand-in gives the remote control services.
        _ = new HearingAidsOnThePhone(host);
        WatchIntegrationComposition.Configure(host.Container);
        foreach (var service in NotBuildableHere.Concat(NotWrittenYet))
            host.Container.RegisterInstance(service, AbsentService.Create(service), IfAlreadyRegistered.Replace);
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
        Assert.Same(host.Resolve<IWatchTracker<MainWatchVolume>>(), host.Resolve<IWatchTracker<StreamingWatchVolume>>());
        Assert.Same(host.Resolve<IWatchTracker<DateTime>>(), host.Resolve<ITriggerWatchRefresh>());
    }

    [Fact]
    public async Task RefreshRequestFromTheWatchTriggersAnAppStateRefreshAtTheCurrentTime()
    {
        using var host = Host();
        var refreshes = new List<DateTime>();
        using var subscription = host.Resolve<IWatchTracker<DateTime>>().Subscribe(refreshes.Add);
        var before = host.Resolve<IDateTimeProvider>().GetCurrent();

        // The watch sends the refresh intent (no payload) as a number.
        await host.Resolve<IWatchIntentDispatcher>().DispatchIntent((int)IntentType.RequestRefresh, "");

        var refreshedAt = Assert.Single(refreshes);
        Assert.InRange(refreshedAt, before, host.Resolve<IDateTimeProvider>().GetCurrent());
    }
}
