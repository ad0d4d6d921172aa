using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdatePackage;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateStates;
using Syrora.OneApp.Lib.InternalFramework;

namespace OneApp.Libs.Tests;

public partial class HalPairingJobTests
{
    internal static Task<HalHost> StartAsync() => StartAsync(new HalHost());

    private static async Task<HalHost> StartAsync(HalHost host)
    {
        host.StartDatabase();
        host.Resolve<ISessionManager>().Initialize();
        await host.Resolve<ISessionStateTracker>().Select(s => s.SessionId).FirstAsync(id => !string.IsNullOrEmpty(id)).ToTask().WaitAsync(TimeSpan.FromSeconds(20));
        return host;
    }

    internal static async Task<InstrumentsGroup> PairAsync(HalHost host)
    {
        var pairing = host.Resolve<IPairingManager>();
        var group = await pairing.DetectHearingInstrumentsAsync(CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(30));
        await pairing.SelectHearingInstrumentsAsync(group);
        await pairing.ConnectHearingInstrumentsAsync(group, CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(30));
        return group;
    }

    [Fact]
    public async Task DetectFindsTheInstrumentAndPairingConnectsIt()
    {
        using var host = await StartAsync();

        var group = await PairAsync(host);

        Assert.Equal((Side.Left, HalInstrumentModel.GapDeviceName, "20264711"), (group.Left.Side, group.Left.Name, group.Left.IdentificationData.SerialNumber));
        Assert.IsType<ConnectedStatus>(host.Resolve<ISessionStateTracker>().CurrentState.LeftConnectionStatus);
        // Bonded on the phone's medium, which now watches the port for reconnection.
        Assert.True(await host.Models.Medium.IsInstrumentBondedAsync(null, group.Left.Port));
        Assert.Contains(group.Left.Port, host.Models.Medium.ReconnectingPorts.Keys);
    }

    /// <summary>
    /// The link drops (the HAL loses the instrument); the reconnection manager reconnects the paired instrument with the
    /// HAL's standard reconnect and its serial-number check, and it is connected and selected again.
    /// </summary>
    [Fact]
    public async Task ReconnectBringsBackThePairedInstrumentAfterItsLinkDropped()
    {
        using var host = await StartAsync();
        var group = await PairAsync(host);
        var tracker = host.Resolve<ISessionStateTracker>();
        var sessionId = tracker.CurrentState.SessionId;
        await host.Resolve<Syrora.MpHal.HIConnectionManager.IHIConnectionManager>().DisconnectAsync(sessionId, group.Left.Port);
        await tracker.FirstAsync(s => s.LeftConnectionStatus is DisconnectedStatus).ToTask().WaitAsync(TimeSpan.FromSeconds(10));

        await host.Resolve<IReconnectionManager>().ReconnectAsync([group.Left.Port]).WaitAsync(TimeSpan.FromSeconds(60));
        var state = await tracker.FirstAsync(s => s.LeftConnectionStatus is ConnectedStatus).ToTask().WaitAsync(TimeSpan.FromSeconds(10));

        Assert.Equal(group.Left.Port, state.SelectedHearingInstruments.Left.Port);
        Assert.True(await host.Models.Medium.IsConnectedAsync(sessionId, group.Left.Port));
    }

    /// <summary>
    /// The firmware update runs through the WFU manager and command up to the HAL's device update session, which the
    /// chip service does not open on this wired (Aurora protocol) instrument: the update ends failed, not muted, and the
    /// session goes back to interactive.
    /// </summary>
    [Fact]
    public async Task FirmwareUpdateStopsWhereTheWiredInstrumentRefusesTheUpdateSession()
    {
        using var host = await StartAsync();
        var group = await PairAsync(host);
        var package = new FirmwareUpdatePackage(group.Left.IdentificationData.SerialNumber, new FirmwarePackageContent("{}", "{}"),
            new FirmwarePackageData("HI", 2, 101, 1, 7, 1, 3, 1, "1.0.0", "9.1.0", "1.2.3", HalInstrumentModel.SoftwareRevision));

        var results = await host.Resolve<IWfuManager>().UpdateHiAsync([package]).WaitAsync(TimeSpan.FromSeconds(60));

        Assert.Equal((Side.Left, HiUpdateStep.FailedNotMuted), (results.Left.Side, results.Left.Step));
        Assert.IsType<InteractiveSessionMode>(host.Resolve<ISessionManager>().CurrentSessionMode);
    }

    /// <summary>
    /// A second update on the same WFU manager reports the states of its own run.
    /// </summary>
    [Fact]
    public async Task SecondFirmwareUpdateOnTheSameManagerReportsItsOwnResult()
    {
        using var host = await StartAsync();
        var group = await PairAsync(host);
        var package = new FirmwareUpdatePackage(group.Left.IdentificationData.SerialNumber, new FirmwarePackageContent("{}", "{}"),
            new FirmwarePackageData("HI", 2, 101, 1, 7, 1, 3, 1, "1.0.0", "9.1.0", "1.2.3", HalInstrumentModel.SoftwareRevision));
        var wfu = host.Resolve<IWfuManager>();
        await wfu.UpdateHiAsync([package]).WaitAsync(TimeSpan.FromSeconds(60));

        var results = await wfu.UpdateHiAsync([package]).WaitAsync(TimeSpan.FromSeconds(60));

        Assert.Equal((Side.Left, HiUpdateStep.FailedNotMuted), (results.Left?.Side, results.Left?.Step));
    }
}
