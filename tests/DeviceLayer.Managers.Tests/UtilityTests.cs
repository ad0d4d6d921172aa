using Syrora.MpHal.HIConnectionManager;
using Syrora.MpHal.UtilityManager;

namespace DeviceLayer.Managers.Tests;

public class UtilityTests
{
    [Fact]
    public async Task Beeps_and_led_demonstrations_and_mute_reach_the_instrument()
    {
        var host = new Host();
        var port = await host.ConnectAsync(ConnectionOption.Exclusive);
        var utilityManager = host.Get<IUtilityManager>();

        await utilityManager.StartBeepsDemonstrationAsync("session", port, "Chime");
        // Sampled while the beep demonstration runs; 2 is expected here and 0 after stopping.
        var beeping = host.Device.ReadRam([1, 2], 32, 1)[0];
        await utilityManager.StopBeepsDemonstrationAsync("session", port);
        await utilityManager.StartVisualIndicatorDemonstration("session", port, "Blink");
        // Sampled while the LED demonstration runs; 1 is expected here and 0 after stopping.
        var blinking = host.Device.ReadRam([1, 2], 33, 1)[0];
        await utilityManager.StopVisualIndicatorDemonstration("session", port);
        await utilityManager.SetMuteStateAsync("session", port, true);

        // Indicator (RAM 32) and LED (RAM 33) demonstrations played and stopped; the instrument muted (RAM 40).
        Assert.Equal((2, 0, 1, 0, 1), (beeping, host.Device.ReadRam([1, 2], 32, 1)[0], blinking, host.Device.ReadRam([1, 2], 33, 1)[0], host.Device.ReadRam([1, 2], 40, 1)[0]));
    }
}
