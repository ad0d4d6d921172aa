using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

namespace OneApp.Libs.Tests;

/// <summary>
/// On a medium that gives a detection timeout (as the phone's BLE medium does) the HAL detects with its timed
/// strategy: pairing detects discoverable instruments (DiscoverInstruments), reconnecting with detection detects the
/// already bonded instruments on the known ports (026's direct detect, AlreadyBondedInstruments).
/// </summary>
public class HalTimedMediumJobTests
{
    [Fact]
    public async Task ReconnectWithDetectionFindsTheBondedInstrumentOnItsKnownPort()
    {
        using var host = new HalHost();
        // The phone's BLE medium gives a detection timeout of 20 s.
        host.Models.Medium.DetectionTimeout = 20000;
        host.StartDatabase();
        host.Resolve<ISessionManager>().Initialize();
        var tracker = host.Resolve<ISessionStateTracker>();
        var sessionId = await tracker.Select(s => s.SessionId).FirstAsync(id => !string.IsNullOrEmpty(id)).ToTask().WaitAsync(TimeSpan.FromSeconds(20));
        var pairing = host.Resolve<IPairingManager>();
        var group = await pairing.DetectHearingInstrumentsAsync(CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(30));
        await pairing.SelectHearingInstrumentsAsync(group);
        await pairing.ConnectHearingInstrumentsAsync(group, CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(30));
        await host.Resolve<Syrora.MpHal.HIConnectionManager.IHIConnectionManager>().DisconnectAsync(sessionId, group.Left.Port);
        await tracker.FirstAsync(s => s.LeftConnectionStatus is DisconnectedStatus).ToTask().WaitAsync(TimeSpan.FromSeconds(10));

        await host.Resolve<IReconnectionManager>().ReconnectAsync([group.Left.Port], withDetection: true).WaitAsync(TimeSpan.FromSeconds(60));
        var state = await tracker.FirstAsync(s => s.LeftConnectionStatus is ConnectedStatus).ToTask().WaitAsync(TimeSpan.FromSeconds(10));

        Assert.Equal(group.Left.Port, state.SelectedHearingInstruments.Left.Port);
    }
}
