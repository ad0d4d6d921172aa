/*
 * Exercises the instrument connection manager end to end against the simulated device each new
 * Host holds, so every test starts from a fresh device. The tests keep the order the manager
 * expects: create a session, assign it a medium by connection string, detect, and only then
 * connect to a port with the serial number detection reported. Event handlers enqueue into
 * concurrent queues so events raised on any thread are recorded, and the tests poll with
 * Host.WaitUntilAsync instead of assuming an event has arrived when the awaited call returns. The
 * failure cases also check that a refused connect leaves the port disconnected or the device not
 * controlled.
 */
using Syrora.MpHal.HIConnectionManager;

namespace DeviceLayer.Managers.Tests;

public class ConnectionTests
{
    /// <summary>
    /// Walks one instrument through detection, connect, bonding and disconnect, then checks its
    /// detected identity data and the exact sequence of detection and connection states.
    /// </summary>
    [Fact]
    public async Task Instrument_is_detected_connected_bonded_and_disconnected()
    {
        var connectionManager = new Host().Get<IHIConnectionManager>();
        var detected = new System.Collections.Concurrent.ConcurrentQueue<InstrumentDetectedEventArgs>();
        var detectStates = new System.Collections.Concurrent.ConcurrentQueue<DetectionState>();
        var connectionStates = new System.Collections.Concurrent.ConcurrentQueue<ConnectionState>();
        connectionManager.InstrumentDetected += (_, e) => detected.Enqueue(e);
        connectionManager.DetectStateChanged += (_, e) => detectStates.Enqueue(e.DetectState);
        connectionManager.ConnectionStateChanged += (_, e) => connectionStates.Enqueue(e.ConnectionState);

        connectionManager.CreateSession("session", new SessionInfo { ApplicationId = 1 });
        await connectionManager.AssignMediumAsync("session", "Name=Wired;SerialNo=7");
        await connectionManager.DetectAsync("session");
        // Detection completes asynchronously, so the test waits for both an instrument event and
        // the Completed state before Assert.Single below inspects the detections.
        await Host.WaitUntilAsync(() => !detected.IsEmpty && detectStates.Contains(DetectionState.Completed));
        var instrument = Assert.IsType<DetectedInstrument>(Assert.Single(detected).Instrument);
        // The serial number passed must match the detected instrument's; the refusal test below
        // shows 20264712 being rejected on this port.
        await connectionManager.ConnectAsync("session", instrument.Port, "20264711", ConnectionOption.Interactive);
        // The state is read right after connecting, before bonding and disconnecting change it;
        // the assert below expects Ready.
        var connected = connectionManager.GetConnectionState("session", instrument.Port);
        await connectionManager.PerformBondingAsync("session", instrument.Port);
        await connectionManager.DisconnectAsync("session", instrument.Port);
        // Disconnected is awaited as an event rather than assumed to have been raised once
        // DisconnectAsync returns.
        await Host.WaitUntilAsync(() => connectionStates.Contains(ConnectionState.Disconnected));

        Assert.Equal(("Left", "20264711"), (instrument.Port, instrument.DetectInformation["HIID.SerialNumbers.serial_number"]));
        // The version properties come from their registers through the model's reader workflow.
        Assert.Equal(new Version(1, 2, 3), instrument.DetectInformation["HIID.PlatformVersionInfo.ReleasePackageVersion"]);
        // The model keys by which the configuration database names the instrument's model.
        Assert.Equal((7u, 101u, 3u), (instrument.DetectInformation["HIID.EIMGenericModelKey.GenericModel"], instrument.DetectInformation["HIID.EIMProductModelKey.InternalInstrumentModel"],
            instrument.DetectInformation["HIID.EIMHardwarePlatformConfigurationKey.HardwarePlatformConfiguration"]));
        // Exactly two detection states and three connection states are expected, in this order, so
        // any extra or repeated state event fails the test.
        Assert.Equal([DetectionState.Started, DetectionState.Completed], detectStates);
        Assert.Equal(ConnectionState.Ready, connected);
        Assert.Equal([ConnectionState.Ready, ConnectionState.Disconnecting, ConnectionState.Disconnected], connectionStates);
        Assert.Equal(ConnectionState.Disconnected, connectionManager.GetConnectionState("session", instrument.Port));
    }

    [Fact]
    public async Task Connecting_a_port_without_the_named_instrument_is_refused()
    {
        var connectionManager = new Host().Get<IHIConnectionManager>();
        string port = null;
        connectionManager.InstrumentDetected += (_, e) => port = e.Instrument.Port;
        connectionManager.CreateSession("session", new SessionInfo { ApplicationId = 1 });
        await connectionManager.AssignMediumAsync("session", "Name=Wired;SerialNo=7");

        // Connecting before DetectAsync is refused because no instrument has been detected on the
        // port yet.
        var undetected = await Assert.ThrowsAsync<InvalidOperationException>(() => connectionManager.ConnectAsync("session", "Left", "20264711", ConnectionOption.Interactive));
        await connectionManager.DetectAsync("session");
        await Host.WaitUntilAsync(() => port != null);
        // After detection the port is known, but a serial number other than the detected one is
        // still refused.
        var otherInstrument = await Assert.ThrowsAsync<InvalidOperationException>(() => connectionManager.ConnectAsync("session", port, "20264712", ConnectionOption.Interactive));

        Assert.Contains("No instrument detected on port Left", undetected.Message);
        Assert.Contains("Instrument 20264712 is not the one detected on port Left", otherInstrument.Message);
        // Neither refusal leaves the port in any state but Disconnected.
        Assert.Equal(ConnectionState.Disconnected, connectionManager.GetConnectionState("session", port));
    }

    [Fact]
    public async Task An_instrument_whose_update_stopped_halfway_is_booted_into_programming_mode_for_its_NVRAM_driver()
    {
        var host = new Host();
        // Its application failed the security check (a virus: the image is not whole) and its HIID is not written yet.
        host.Device.FwState1 = 0x10;
        host.Device.WriteNvramFile(host.Device.NvramFileNumber, 50, [0, 0]);
        var connectionManager = host.Get<IHIConnectionManager>();
        var errors = new System.Collections.Concurrent.ConcurrentQueue<InstrumentDetectErrorEventArgs>();
        var detectStates = new System.Collections.Concurrent.ConcurrentQueue<DetectionState>();
        connectionManager.DetectError += (_, e) => errors.Enqueue(e);
        connectionManager.DetectStateChanged += (_, e) => detectStates.Enqueue(e.DetectState);

        connectionManager.CreateSession("session", new SessionInfo { ApplicationId = 1 });
        await connectionManager.AssignMediumAsync("session", "Name=Wired;SerialNo=7");
        await connectionManager.DetectAsync("session");
        // Only Completed is awaited here, since no instrument event is expected.
        await Host.WaitUntilAsync(() => detectStates.Contains(DetectionState.Completed));

        // Booted into programming mode (ROM boot) for the driver; its front-end chip does not answer, so no NVRAM driver
        // is loaded and no update id read: nothing is detected.
        Assert.Equal(0x30, host.Device.FwState0);
        // Detecting nothing is not reported as a detect error; the run still ends with Completed.
        Assert.Empty(errors);
        Assert.Equal([DetectionState.Started, DetectionState.Completed], detectStates);
    }

    [Fact]
    public async Task Fitting_connect_is_refused_when_the_instrument_maps_do_not_match_the_release_package()
    {
        // Each host changes one map version in the model, so each connect below fails on one
        // compatibility check only.
        var memoryMap = new Host(model: m => m.RuntimeMemoryMap.SetAttributeValue("version", "5.1"));
        var commandMap = new Host(model: m => m.RuntimeCommandMapVersion = new Version(3, 0));

        var memoryMapError = await Assert.ThrowsAsync<InvalidOperationException>(() => memoryMap.ConnectAsync(ConnectionOption.Exclusive));
        var commandMapError = await Assert.ThrowsAsync<InvalidOperationException>(() => commandMap.ConnectAsync(ConnectionOption.Exclusive));

        // The messages name the instrument's own map versions, 4.1.0 and 2.0.0, against the ones
        // the changed release package declares.
        Assert.Contains("memory map version 4.1.0 is not compatible with memory map version 5.1 from release package version 1.2.3", memoryMapError.Message);
        Assert.Contains("command map version 2.0.0 is not compatible with command map version 3.0", commandMapError.Message);
        // A refused connect must not leave the device controlled; only the memory-map host is
        // checked.
        Assert.False(memoryMap.Device.ControlledState);
    }

    [Fact]
    public async Task Fitting_connect_is_refused_for_a_model_the_configuration_database_does_not_hold()
    {
        var host = new Host();
        // The instrument names generic model 8; the database holds generic model 7 only.
        host.Device.WriteNvramFile(11, 0, [8]);

        // Record.ExceptionAsync returns null when nothing is thrown; error?.Message then hands
        // null to Assert.Contains, which fails the test.
        var error = await Record.ExceptionAsync(() => host.ConnectAsync(ConnectionOption.Exclusive));

        // The instrument's internal instrument model (101) belongs to generic model 7 in the portfolio.
        Assert.Contains("does not match generic model 'HIPC.GenericModel.GM7'", error?.Message);
        // As with the map mismatch, the refused connect leaves the device not controlled.
        Assert.False(host.Device.ControlledState);
    }
}
