using Syrora.MpHal.FittingManager;
using Syrora.MpHal.HIConnectionManager;

namespace DeviceLayer.Managers.Tests;

public class FittingTests
{
    [Fact]
    public async Task Program_change_activates_the_program_record_and_beeps_it()
    {
        var host = new Host();
        host.Device.AsNew();
        var port = await host.ConnectAsync(ConnectionOption.Exclusive);
        var fitting = host.Get<IFittingManager>();

        await fitting.SetProgramAsync("session", port, "P2");

        // Program2's record (file 25) activated into the program scope vector (RAM 21), its beep played.
        Assert.Equal((12, 2, "P2"), (host.Device.ReadRam([1, 2], 21, 1)[0], host.Device.Notification, await fitting.GetProgramAsync("session", port)));
    }

    [Fact]
    public async Task Unknown_program_is_refused_before_anything_is_written()
    {
        var host = new Host();
        host.Device.AsNew();
        var port = await host.ConnectAsync(ConnectionOption.Exclusive);
        var fitting = host.Get<IFittingManager>();

        var error = await Record.ExceptionAsync(() => fitting.SetProgramAsync("session", port, "P9"));

        // Program1 still in the program scope vector (RAM 21), no beep.
        Assert.Contains("Invalid program: P9", error?.ToString());
        Assert.Equal((11, 0), (host.Device.ReadRam([1, 2], 21, 1)[0], host.Device.Notification));
        // The connection stays usable.
        await fitting.SetProgramAsync("session", port, "P2");
        Assert.Equal("P2", await fitting.GetProgramAsync("session", port));
    }

    [Fact]
    public async Task Program_the_instrument_has_no_slot_for_is_refused_as_an_unknown_one()
    {
        var host = new Host();
        host.Device.AsNew();
        var port = await host.ConnectAsync(ConnectionOption.Exclusive);
        var fitting = host.Get<IFittingManager>();

        // The instrument's program tables hold three programs.
        var error = await Record.ExceptionAsync(() => fitting.SetProgramAsync("session", port, "P7"));

        Assert.Contains("Invalid program: P7", error?.ToString());
        Assert.Equal((11, 0, "P1"), (host.Device.ReadRam([1, 2], 21, 1)[0], host.Device.Notification, await fitting.GetProgramAsync("session", port)));
    }

    [Fact]
    public async Task Restore_without_stored_settings_of_the_instrument_is_refused()
    {
        var host = new Host();
        var port = await host.ConnectAsync(ConnectionOption.Exclusive);

        var error = await Record.ExceptionAsync(() => host.Get<IFittingManager>().RestoreSettingsAsync("session", port));

        Assert.Contains("No stored setting found", error?.ToString());
    }

    [Fact]
    public async Task Settings_a_remote_fitting_could_not_write_are_restored_to_the_end_users_instrument()
    {
        var (endUser, hcp, port) = await RemoteFittingTests.StartRemoteFittingAsync();
        var fitting = hcp.Get<IFittingManager>();
        var hcpConnection = hcp.Get<IHIConnectionManager>();
        var data = DeviceDataTests.Data();
        var failed = false;
        hcpConnection.ConnectionStateChanged += (_, e) => failed |= e.ConnectionState == ConnectionState.Failed;

        // The instrument goes out of reach: the persist of the fitter's first write fails on the end user's side and the
        // connection fails; the next write is refused there, and the end user's chip service keeps it as stored settings.
        endUser.Medium.Port = "Gone";
        await fitting.SetDeviceDataAsync("session", port, data);
        await fitting.FlushDeviceDataAsync("session", port, FlushDeviceDataPersistanceOption.None);
        await Host.WaitUntilAsync(() => failed);
        await fitting.SetDeviceDataAsync("session", port, data);
        await Record.ExceptionAsync(() => fitting.FlushDeviceDataAsync("session", port, FlushDeviceDataPersistanceOption.None));
        await hcpConnection.DisconnectAsync("session", port);
        // Back in reach, the end user's side leaves remote assistance, detects the instrument with recoverable settings,
        // connects it as the app's fitting recovery does (its reboot connect) and restores them; disconnecting finishes
        // their persist.
        endUser.Medium.Port = "Left";
        var connection = endUser.Get<IHIConnectionManager>();
        var recoverable = false;
        connection.InstrumentDetected += (_, e) => recoverable = ((DetectedInstrument)e.Instrument).RecoverableSettingsFound;
        await connection.AssignMediumAsync("session", "Name=Wired;SerialNo=7");
        await connection.DetectAsync("session");
        await Host.WaitUntilAsync(() => recoverable);
        await connection.ConnectAsync("session", "Left", "20264711", ConnectionOption.Reboot);
        await endUser.Get<IFittingManager>().RestoreSettingsAsync("session", "Left");
        await connection.DisconnectAsync("session", "Left");

        // NVRAM file 12 holds the refused write's device data (fitting id first); the fitting is completed (runtime
        // NVRAM fitting state 2).
        Assert.Equal(data.FittingId.ToByteArray(), endUser.Device.ReadNvramFile(12, 12, 16));
        Assert.Equal(2, endUser.Device.ReadNvramFile(InstrumentModel.RuntimeNvramFile, 3, 1)[0]);
    }

    [Fact]
    public async Task Device_data_of_an_instrument_whose_fitting_is_not_completed_is_not_read()
    {
        var host = new Host();
        var port = await host.ConnectAsync(ConnectionOption.Exclusive);

        var error = await Record.ExceptionAsync(() => host.Get<IFittingManager>().GetDeviceDataAsync("session", port, new Dictionary<string, object>()));

        Assert.Contains("Actual fitting_state is Incomplete", error?.ToString());
    }

    [Fact]
    public async Task Technical_program_is_persisted_and_booted_in_the_controlled_state()
    {
        var host = new Host();
        var port = await host.ConnectAsync(ConnectionOption.Exclusive);
        var fitting = host.Get<IFittingManager>();

        await fitting.SetProgramAsync("session", port, "TechnicalA0P1");

        // NVRAM: boot scope NonUser (17), fitted state Technical (1); the NonUser record's program cycle LockedA0 (5);
        // the controlled state entered with the NonUser boot record.
        var nvram = host.Device.ReadNvramFile(InstrumentModel.RuntimeNvramFile, 0, 3);
        Assert.Equal((17, 1, 5, 17), (nvram[0], nvram[2], host.Device.ReadNvramFile(17, 0, 1)[0], host.Device.BootRecord));
        Assert.Equal("TechnicalA0P1", await fitting.GetProgramAsync("session", port));
    }
}
