/*
 * Checks the HAL session's lifecycle on a HalHost: the session opens on the medium at start, a
 * terminated session rejects any later mode, and the command executor reports a failure while no
 * instrument is connected. The assembly attribute makes all test classes run one after another
 * because the hosts share process-wide state.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery;

// The hosts share process-wide state (the app settings, the stand-in phone), so the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OneApp.Libs.Tests;

public class HalWrapperJobTests
{
    [Fact]
    public async Task AppStartOpensTheHalSessionOnTheInstrumentsMedium()
    {
        using var host = new HalHost();
        host.StartDatabase();
        var sessionManager = host.Resolve<ISessionManager>();
        var state = host.Resolve<ISessionStateTracker>();

        sessionManager.Initialize();
        // SessionId is empty until the session opens; the first non-empty id is the one the medium
        // is asked about.
        var sessionId = await state.Select(s => s.SessionId).FirstAsync(id => !string.IsNullOrEmpty(id)).ToTask().WaitAsync(TimeSpan.FromSeconds(20));

        // Opening the session leaves it in idle mode.
        Assert.IsType<IdleSessionMode>(sessionManager.CurrentSessionMode);
        Assert.True(await host.Models.Medium.IsOpenAsync(sessionId));
    }

    [Fact]
    public async Task TerminatedSessionRefusesEveryLaterMode()
    {
        using var host = new HalHost();
        host.StartDatabase();
        var sessionManager = host.Resolve<ISessionManager>();
        var state = host.Resolve<ISessionStateTracker>();
        sessionManager.Initialize();
        await state.Select(s => s.SessionId).FirstAsync(id => !string.IsNullOrEmpty(id)).ToTask().WaitAsync(TimeSpan.FromSeconds(20));

        var terminated = await sessionManager.SetSessionModeAsync(new TerminatedSessionMode());
        var reopened = await sessionManager.SetSessionModeAsync(new IdleSessionMode());

        // The switch to terminated returns true; the later switch to idle returns false and
        // changes nothing.
        Assert.Equal((true, false), (terminated, reopened));
        Assert.IsType<TerminatedSessionMode>(sessionManager.CurrentSessionMode);
    }

    [Fact]
    public async Task RemoteControlCommandFailsWhileNoInstrumentIsConnected()
    {
        // No database start and no session initialization, so no instrument can be connected.
        using var host = new HalHost();
        var executor = host.Resolve<IHiCommandExecutor>();

        // The failure comes back in the result, with its exception, and is not thrown.
        var result = await executor.ExecuteAsync<IGetBatteryDataCommand, System.Reactive.Unit, HiData<Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery.BatteryRawData>>(System.Reactive.Unit.Default);

        Assert.Equal(ResultType.Failure, result.ResultType);
        Assert.IsType<InvalidOperationException>(result.Exception);
    }
}
