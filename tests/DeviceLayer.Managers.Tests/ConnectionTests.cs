using Syrora.MpHal.HIConnectionManager;

namespace DeviceLayer.Managers.Tests;

public class ConnectionTests
{
    [Fact]
    public async Task Detection_finds_the_instrument_on_the_programming_medium()
    {
        var host = new Host();
        var connectionManager = host.Get<IHIConnectionManager>();
        var detected = new List<InstrumentDetectedEventArgs>();
        connectionManager.InstrumentDetected += (_, e) => detected.Add(e);

        connectionManager.CreateSession("session", new SessionInfo { ApplicationId = 1 });
        await connectionManager.AssignMediumAsync("session", "Name=Wired;SerialNo=7");
        await connectionManager.DetectAsync("session");

        Assert.Single(detected);
    }
}
