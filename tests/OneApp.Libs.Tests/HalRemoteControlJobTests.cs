/*
 * Drives volume and program changes through the wrapper's remote-control managers and checks them
 * twice: once against the state the HearingInstrumentRemoteControl object holds, and once against
 * what the managers read back. StartActivatedAsync does the shared setup in a fixed order (remote
 * control on the device, database, session start, detect, select, connect, interactive mode) and
 * hands the caller a host it must dispose.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using HearingInstrument.StandIn;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

namespace OneApp.Libs.Tests;

/// <summary>
/// Remote control through the wrapper on the paired instrument: the instrument's firmware (primary application 2.0.0)
/// predates the UTL remote-control services, so the wrapper reaches it through its GATT remote-control service.
/// </summary>
public class HalRemoteControlJobTests
{
    internal static async Task<(HalHost Host, HearingInstrumentRemoteControl Instrument)> StartActivatedAsync()
    {
        var host = new HalHost();
        // Built on host.Device before the session opens. Program index 2 is the entry named "TV",
        // which the program test selects and expects back as Id 2. The main range -8..4 is what
        // the volume test reads back as Minimum and Maximum.
        var instrument = new HearingInstrumentRemoteControl(host.Device,
            new Dictionary<int, (byte, string, bool, bool)> { [0] = (0, "General", false, true), [2] = (1, "TV", false, false) },
            mainRange: (-8, 4), streamingRange: (-6, 6), tinnitusRange: (-10, 0));
        host.StartDatabase();
        var tracker = host.Resolve<ISessionStateTracker>();
        host.Resolve<ISessionManager>().Initialize();
        // Initialize does not wait for the session; SessionId stays empty until the session opens,
        // so pairing starts only after the first non-empty id, waiting at most 20 s.
        await tracker.Select(s => s.SessionId).FirstAsync(id => !string.IsNullOrEmpty(id)).ToTask().WaitAsync(TimeSpan.FromSeconds(20));
        var pairing = host.Resolve<IPairingManager>();
        var group = await pairing.DetectHearingInstrumentsAsync(CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(30));
        await pairing.SelectHearingInstrumentsAsync(group);
        await pairing.ConnectHearingInstrumentsAsync(group, CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(30));
        // As the pairing flow ends: interactive mode, whose remote-control workers activate the instrument.
        await host.Resolve<ISessionManager>().SetSessionModeAsync(new InteractiveSessionMode());
        // Pairing alone ends at connected; the managers are used only once the left instrument
        // reports ActivatedStatus, waiting at most 30 s.
        await tracker.FirstAsync(s => s.LeftConnectionStatus is ActivatedStatus).ToTask().WaitAsync(TimeSpan.FromSeconds(30));
        return (host, instrument);
    }

    [Fact]
    public async Task VolumeSetThroughTheWrapperIsKeptByTheInstrumentAndReadBack()
    {
        var (host, instrument) = await StartActivatedAsync();
        // A deconstructed tuple cannot be declared with using, so the host is disposed through a
        // discard variable.
        using var _ = host;
        var volume = host.Resolve<IVolumeManager>();

        // Only the left side is requested: value -3, inside the main range -8..4, and muted.
        await volume.SendVolumeChangeAsync(new VolumeChangeRequest.Builder(VolumeSource.Main).WithLeftVolumeRequest(-3).WithLeftMuteRequest(true).Build());
        // Refresh reads the values back from the instrument, so CurrentMain shows what was stored
        // rather than what was requested.
        await volume.Refresh();

        Assert.Equal((-3, true), instrument.Main);
        Assert.Equal((-8, 4, -3, true), (volume.CurrentMain.Left.Minimum, volume.CurrentMain.Left.Maximum, volume.CurrentMain.Left.Value, volume.CurrentMain.Left.IsMuted));
    }

    [Fact]
    public async Task ProgramChangeThroughTheWrapperSwitchesTheInstrumentsProgram()
    {
        var (host, instrument) = await StartActivatedAsync();
        using var _ = host;
        var programs = host.Resolve<IProgramManager>();
        // The list is listened to only while subscribed (one read at activation is not replayed): read it again, as the
        // instrument data reading coordinator does.
        var listed = programs.ProgramListStream.FirstAsync(l => l.Count == 2).ToTask();
        await host.Resolve<Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Program.IRefreshProgramManager>().Refresh();
        var list = await listed.WaitAsync(TimeSpan.FromSeconds(30));

        var changed = await programs.SetProgramAsync(list.Single(p => p.Name == "TV"));

        Assert.True(changed);
        Assert.Equal(2, instrument.Program);
        // ProgramStream can still carry the earlier selection, so the test waits for the emission
        // whose selected Id is 2.
        Assert.Equal(2, (await programs.ProgramStream.FirstAsync(p => p.Selected?.Id == 2).ToTask().WaitAsync(TimeSpan.FromSeconds(10))).Selected.Id);
    }
}
