using Syrora.MpHal.HIConnectionManager;

namespace DeviceLayer.Managers.Tests;

public class ConnectionTests
{
    [Fact]
    public async Task Instrument_is_detected_connected_bonded_and_disconnected()
    {
        var connectionManager = new Host().Get<IHIConnectionManager>();
        var detected = new List<InstrumentDetectedEventArgs>();
        var detectStates = new List<DetectionState>();
        var connectionStates = new List<ConnectionState>();
        connectionManager.InstrumentDetected += (_, e) => detected.Add(e);
        connectionManager.DetectStateChanged += (_, e) => detectStates.Add(e.DetectState);
        connectionManager.ConnectionStateChanged += (_, e) => connectionStates.Add(e.ConnectionState);

        connectionManager.CreateSession("session", new SessionInfo { ApplicationId = 1 });
        await connectionManager.AssignMediumAsync("session", "Name=Wired;SerialNo=7");
        await connectionManager.DetectAsync("session");
        var instrument = Assert.IsType<DetectedInstrument>(Assert.Single(detected).Instrument);
        await connectionManager.ConnectAsync("session", instrument.Port, "4711", ConnectionOption.Interactive);
        var connected = connectionManager.GetConnectionState("session", instrument.Port);
        await connectionManager.PerformBondingAsync("session", instrument.Port);
        await connectionManager.DisconnectAsync("session", instrument.Port);

        Assert.Equal(("Left", "4711"), (instrument.Port, instrument.DetectInformation["HIID.SerialNumbers.serial_number"]));
        Assert.Equal([DetectionState.Started, DetectionState.Completed], detectStates);
        Assert.Equal(ConnectionState.Ready, connected);
        Assert.Equal([ConnectionState.Ready, ConnectionState.Disconnecting, ConnectionState.Disconnected], connectionStates);
        Assert.Equal(ConnectionState.Disconnected, connectionManager.GetConnectionState("session", instrument.Port));
    }

    [Fact]
    public async Task Connecting_a_port_that_was_not_detected_is_refused()
    {
        var connectionManager = new Host().Get<IHIConnectionManager>();
        connectionManager.CreateSession("session", new SessionInfo { ApplicationId = 1 });
        await connectionManager.AssignMediumAsync("session", "Name=Wired;SerialNo=7");

        var error = await Assert.ThrowsAsync<InvalidOperationException>(() => connectionManager.ConnectAsync("session", "Left", "4711", ConnectionOption.Interactive));

        Assert.Contains("No instrument detected on port Left", error.Message);
    }
}
