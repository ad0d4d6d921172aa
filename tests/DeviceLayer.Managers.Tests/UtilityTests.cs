using Syrora.MpHal.HIConnectionManager;
using Syrora.MpHal.UtilityManager;

namespace DeviceLayer.Managers.Tests;

public class UtilityTests
{
    [Fact]
    public async Task Beeps_demonstration_starts_and_stops_on_the_instrument()
    {
        var host = new Host();
        var port = await host.ConnectAsync(ConnectionOption.Exclusive);
        var utilityManager = host.Get<IUtilityManager>();

        await utilityManager.StartBeepsDemonstrationAsync("session", port, "Chime");
        var started = host.Device.ReadRam([1, 2], 32, 1)[0];
        await utilityManager.StopBeepsDemonstrationAsync("session", port);

        Assert.Equal((2, 0), (started, host.Device.ReadRam([1, 2], 32, 1)[0]));
    }
}
