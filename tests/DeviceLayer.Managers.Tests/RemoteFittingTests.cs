using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.FittingManager;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HIConnectionManager;

namespace DeviceLayer.Managers.Tests;

public class RemoteFittingTests
{
    [Fact]
    public async Task Remote_fitting_is_flushed_through_the_cloud_to_the_end_users_instrument()
    {
        var (endUser, hcp, port) = await StartRemoteFittingAsync();
        var fitting = hcp.Get<IFittingManager>();
        var data = DeviceDataTests.Data();

        await fitting.SetDeviceDataAsync("session", port, data);
        // Nothing reaches the instrument before the flush.
        Assert.Equal(0, endUser.Device.ReadNvramFile(InstrumentModel.RuntimeNvramFile, 3, 1)[0]);
        await fitting.FlushDeviceDataAsync("session", port, FlushDeviceDataPersistanceOption.None);
        // The end user's chip service persists it in the background; the fitter's disconnect finishes it.
        await hcp.Get<IHIConnectionManager>().DisconnectAsync("session", port);

        // NVRAM file 12 holds the device data (fitting id first); the fitting is completed (runtime NVRAM fitting state 2).
        Assert.Equal(data.FittingId.ToByteArray(), endUser.Device.ReadNvramFile(12, 12, 16));
        Assert.Equal(2, endUser.Device.ReadNvramFile(InstrumentModel.RuntimeNvramFile, 3, 1)[0]);
    }

    [Fact]
    public async Task Device_data_the_fitter_did_not_flush_before_disconnecting_is_dropped()
    {
        var (endUser, hcp, port) = await StartRemoteFittingAsync();
        var fitting = hcp.Get<IFittingManager>();

        var hcpConnection = hcp.Get<IHIConnectionManager>();

        await fitting.SetDeviceDataAsync("session", port, DeviceDataTests.Data());
        await hcpConnection.DisconnectAsync("session", port);
        await fitting.FlushDeviceDataAsync("session", port, FlushDeviceDataPersistanceOption.None);
        // A further session would finish whatever the end user's chip service had been sent.
        await hcpConnection.ConnectAsync("session", port, "20264711", ConnectionOption.Exclusive);
        await hcpConnection.DisconnectAsync("session", port);

        // The disconnect cleared the fitter's queue: the flush sent nothing, the instrument keeps its new state.
        Assert.Equal(new byte[16], endUser.Device.ReadNvramFile(12, 12, 16));
        Assert.Equal(0, endUser.Device.ReadNvramFile(InstrumentModel.RuntimeNvramFile, 3, 1)[0]);
    }

    /// <summary>
    /// The end user's side detects its new instrument on the wired medium and moves its session into remote assistance;
    /// the fitter's side (its own host, joined through the cloud) detects the instrument over the cloud and connects it.
    /// Both sides use the remote protocol version their remote-assistance session negotiated.
    /// </summary>
    internal static async Task<(Host EndUser, Host Hcp, string Port)> StartRemoteFittingAsync()
    {
        var remoteAssistanceId = "RA" + Guid.NewGuid().ToString("N");
        var endUser = new Host(model: DeviceDataTests.Model);
        endUser.Get<Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.IHalRemoteNegotiatedVersionProvider>().SetNegotiatedVersion(new Version(24, 2));
        endUser.Device.AsNew();
        var endUserConnection = endUser.Get<IHIConnectionManager>();
        var detected = false;
        endUserConnection.InstrumentDetected += (_, _) => detected = true;
        endUserConnection.CreateSession("session", new SessionInfo { ApplicationId = 1, ApplicationVersion = new Version(1, 0) });
        await endUserConnection.AssignMediumAsync("session", "Name=Wired;SerialNo=7");
        await endUserConnection.DetectAsync("session");
        await Host.WaitUntilAsync(() => detected);
        await endUserConnection.AssignMediumAsync("session", $"Name=Wired;SerialNo=7;RemoteAssistanceId={remoteAssistanceId};Participant=EndUser");

        var hcp = new Host(model: DeviceDataTests.Model);
        hcp.Get<Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.IHalRemoteNegotiatedVersionProvider>().SetNegotiatedVersion(new Version(24, 2));
        var hcpConnection = hcp.Get<IHIConnectionManager>();
        string port = null;
        hcpConnection.InstrumentDetected += (_, e) => port = e.Instrument.Port;
        hcpConnection.CreateSession("session", new SessionInfo { ApplicationId = 1, ApplicationVersion = new Version(1, 0) });
        await hcpConnection.AssignMediumAsync("session", $"Name=Wired;SerialNo=7;Participant=Hcp;RemoteAssistanceId={remoteAssistanceId}");
        await hcpConnection.DetectAsync("session");
        await Host.WaitUntilAsync(() => port != null);
        await hcpConnection.ConnectAsync("session", port, "20264711", ConnectionOption.Exclusive);
        return (endUser, hcp, port);
    }
}
