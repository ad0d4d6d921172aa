using Syrora.MpHal.HIConnectionManager;
using Syrora.MpHal.LegacyRemoteControlManager;

namespace DeviceLayer.Managers.Tests;

public class LegacyRemoteControlTests
{
    // The instrument's hearing-instrument GATT service and the characteristics the remote control uses.
    private const string Service = "56772EAF-2153-4F74-ACF3-4368D99FBF5A";
    private const string Program = "535442F7-0FF7-4FEC-9780-742F3EB00EDA";
    private const string Volume = "1454E9D6-F658-4190-8589-22AA9E3021EB";
    private const string Battery = "D5D0AFFB-35B8-4FDC-A50B-F777C90293B8";
    private const string Status = "D01AB591-D282-4EF5-B83B-538E0BF32D85";

    [Fact]
    public async Task Remote_control_sets_program_and_volume_and_reads_battery_and_streaming()
    {
        var host = new Host();
        host.Device.Gatt.SetCharacteristic(Service, Program, [1]);
        host.Device.Gatt.SetCharacteristic(Service, Volume, [5, 1]);
        // The assertion at the end reads these three bytes back as level 80, life span 12 and
        // threshold 20.
        host.Device.Gatt.SetCharacteristic(Service, Battery, [80, 12, 20]);
        // Read back as app id 7; with 0b01, remote mic allowed is true and remote mic requested is
        // false.
        host.Device.Gatt.SetCharacteristic(Service, Status, [1, 7, 0b01]);
        var port = await host.ConnectAsync(ConnectionOption.Interactive);
        var remoteControl = host.Get<ILegacyRemoteControlManager>();
        // Running continuations asynchronously keeps the test's await from resuming inline on the
        // thread that raises the manager's event.
        var programChanged = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
        // Program 2 is the value the test writes itself, so it is ignored. Only the later
        // device-side change to 3 completes the source.
        remoteControl.ProgramChangedEvent += (_, e) => { if (e.ProgramId != 2) programChanged.TrySetResult(e.ProgramId); };

        await remoteControl.ActivateAsync("session", port);
        await remoteControl.SetProgramAsync("session", port, 2);
        await remoteControl.SetVolumeAsync("session", port, -3, true, VolumeSource.Main);
        var program = await remoteControl.GetProgramAsync("session", port);
        var volume = await remoteControl.GetVolumeAsync("session", port, VolumeSource.Main);
        var battery = await remoteControl.GetBatteryInfoAsync("session", port);
        var streaming = await remoteControl.GetStreamingStateAsync("session", port);
        // The user changes the program on the instrument: it notifies the new program.
        host.Device.Gatt.SetCharacteristic(Service, Program, [3]);
        // Bounded wait: if no notification arrives, WaitAsync throws TimeoutException and the test
        // fails instead of hanging.
        var changedTo = await programChanged.Task.WaitAsync(TimeSpan.FromSeconds(10));
        await remoteControl.DeactivateAsync("session", port);

        // The values were captured before deactivation; only the comparison happens here.
        Assert.Equal((2, -3, true), (program, volume.Volume, volume.Muted));
        Assert.Equal(((byte)80, (byte)12, (byte)20), ((byte)battery.Level, (byte)battery.LifeSpan, (byte)battery.Threshold));
        Assert.Equal((7, true, false), ((int)streaming.AppId, streaming.RemoteMicAllowed, streaming.RemoteMicRequested));
        Assert.Equal(3, changedTo);
    }

    [Fact]
    public async Task Battery_comes_from_the_standard_battery_service_when_the_instrument_service_has_no_level()
    {
        var host = new Host();
        // A first byte of 255 is the case the test name calls "no level" in the instrument
        // service.
        host.Device.Gatt.SetCharacteristic(Service, Battery, [255, 0, 0]);
        // 180F and 2A19 are the Bluetooth standard Battery Service and its Battery Level
        // characteristic.
        host.Device.Gatt.SetCharacteristic("180F", "2A19", [64]);
        var port = await host.ConnectAsync(ConnectionOption.Interactive);
        var remoteControl = host.Get<ILegacyRemoteControlManager>();
        var levelChanged = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
        // TrySetResult keeps only the first event's level; later events are ignored.
        remoteControl.BatteryInfoChangedEvent += (_, e) => levelChanged.TrySetResult(e.BatteryInfo.Level);

        await remoteControl.ActivateAsync("session", port);
        var battery = await remoteControl.GetBatteryInfoAsync("session", port);
        // Changing the standard level after the read should raise BatteryInfoChangedEvent with 63.
        host.Device.Gatt.SetCharacteristic("180F", "2A19", [63]);

        Assert.Equal((64, 63), ((int)battery.Level, await levelChanged.Task.WaitAsync(TimeSpan.FromSeconds(10))));
    }
}
