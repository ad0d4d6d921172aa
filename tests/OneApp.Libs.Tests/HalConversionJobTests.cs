using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using HearingInstrument.StandIn;
using Syrora.MpHal.HIConnectionManager;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateInfo;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdatePackage;

namespace OneApp.Libs.Tests;

/// <summary>
/// Values one part of the device layer passes and another converts: the aid's volume changes, the firmware update's
/// detection and status, the unpairing's disconnect.
/// </summary>
public class HalConversionJobTests
{
    /// <summary>
    /// The aid changes its main and tinnitus volumes itself: each reaches the app's stream of that volume.
    /// </summary>
    [Fact]
    public async Task VolumeChangesMadeOnTheAidReachTheAppsVolumeStreamsByTheirSource()
    {
        var (host, _) = await HalRemoteControlJobTests.StartActivatedAsync();
        using var _ = host;
        var volume = host.Resolve<IVolumeManager>();
        // The volume and the mute state of a change reach the stream one after the other.
        var main = volume.MainVolumeStream.FirstAsync(v => v.Left.Value == -5).ToTask().WaitAsync(TimeSpan.FromSeconds(20));
        var tinnitus = volume.TinnitusVolumeStream.FirstAsync(v => v.Left.Value == -7 && v.Left.IsMuted).ToTask().WaitAsync(TimeSpan.FromSeconds(20));

        host.Device.Gatt.SetCharacteristic(HearingInstrumentRemoteControl.Service, HearingInstrumentRemoteControl.MainVolume, [unchecked((byte)-5), 1]);
        host.Device.Gatt.SetCharacteristic(HearingInstrumentRemoteControl.Service, HearingInstrumentRemoteControl.TinnitusVolume, [unchecked((byte)-7), 0]);

        Assert.False((await main).Left.IsMuted);
        Assert.Equal(-7, (await tinnitus).Left.Value);
    }

    /// <summary>
    /// The firmware update detects the paired aid on its port before it goes on (the wired aid then refuses the update
    /// session); the detection reports no error, and the update's status stream carries the controller's statuses.
    /// </summary>
    [Fact]
    public async Task FirmwareUpdateDetectsThePairedAidAndReportsItsStatuses()
    {
        using var host = await HalPairingJobTests.StartAsync();
        var group = await HalPairingJobTests.PairAsync(host);
        var errors = new List<string>();
        host.Resolve<IHIConnectionManager>().DetectError += (_, e) => errors.Add(e.InfoMessage);
        var wfu = host.Resolve<IWfuManager>();
        var statuses = new List<UpdateStatus>();
        Exception? streamError = null;
        using var subscription = wfu.UpdateStatusObservable.Subscribe(s => statuses.Add(s.Status), e => streamError = e);
        var package = new FirmwareUpdatePackage(group.Left.IdentificationData.SerialNumber, new FirmwarePackageContent("{}", "{}"),
            new FirmwarePackageData("HI", 2, 101, 1, 7, 1, 3, 1, "1.0.0", "9.1.0", "1.2.3", HalInstrumentModel.SoftwareRevision));

        await wfu.UpdateHiAsync([package]).WaitAsync(TimeSpan.FromSeconds(60));

        Assert.Empty(errors);
        Assert.Null(streamError);
        Assert.Contains(UpdateStatus.Failed, statuses);
    }

    /// <summary>
    /// Unpairing disconnects the paired aid and stops its reconnection.
    /// </summary>
    [Fact]
    public async Task UnpairingDisconnectsTheAidAndStopsItsReconnection()
    {
        using var host = await HalPairingJobTests.StartAsync();
        var group = await HalPairingJobTests.PairAsync(host);
        var sessionId = host.Resolve<ISessionStateTracker>().CurrentState.SessionId;

        await host.Resolve<IPairingManager>().UnpairHearingInstrumentsAsync();

        Assert.False(await host.Models.Medium.IsConnectedAsync(sessionId, group.Left.Port));
        Assert.DoesNotContain(group.Left.Port, host.Models.Medium.ReconnectingPorts.Keys);
    }

    /// <summary>
    /// An online reconnect (remote instruments), as the wrapper's reconnect makes it, connects the dropped aid again.
    /// </summary>
    [Fact]
    public async Task OnlineReconnectConnectsTheAidAgain()
    {
        using var host = await HalPairingJobTests.StartAsync();
        var port = (await HalPairingJobTests.PairAsync(host)).Left.Port;
        var sessionId = host.Resolve<ISessionStateTracker>().CurrentState.SessionId;
        var connection = host.Resolve<IHIConnectionManager>();
        await connection.DisconnectAsync(sessionId, port);

        await connection.ReconnectAsync(sessionId, port, ReconnectType.Online);

        Assert.True(await host.Models.Medium.IsConnectedAsync(sessionId, port));
    }
}
