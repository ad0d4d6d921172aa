using Syrora.MpHal.HIConnectionManager;
using Syrora.MpHal.InSituAudiometryManager;

namespace DeviceLayer.Managers.Tests;

public class InSituTests
{
    [Fact]
    public async Task In_situ_tone_plays_on_the_muted_instrument_and_stops()
    {
        var host = new Host();
        host.Device.AsNew();
        var port = await host.ConnectAsync(ConnectionOption.Exclusive);
        var inSitu = host.Get<IInSituAudiometryManager>();
        byte[] Ram(int address, int length) => host.Device.ReadRam([1, 2], address, length);

        await inSitu.ActivateAsync("session", port);
        await inSitu.StartPureToneAsync("session", port, 60, 1000);
        var playing = Ram(40, 6);
        var audiometryBootScope = Ram(16, 2);
        await inSitu.StopTonesAsync("session", port);
        await inSitu.DeactivateAsync("session", port);

        // Mute, stimulus, frequency, level, tone: muted, continuous 1000 Hz (03 E8) at 60 dB on; afterwards unmuted, off.
        Assert.Equal(new byte[] { 1, 0, 0x03, 0xE8, 60, 1 }, playing);
        Assert.Equal(new byte[] { 0, 0, 0x03, 0xE8, 60, 0 }, Ram(40, 6));
        // The audiometry program runs in the Utility boot scope (19, program cycle LockedUtility 4); afterwards the
        // instrument is back in the Connected boot scope (18, LockedStandard 3).
        Assert.Equal(new byte[] { 19, 4, 18, 3 }, audiometryBootScope.Concat(Ram(16, 2)).ToArray());
    }
}
