using Galmeria.Phoenix.BusinessLogic.HIConnection;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;

namespace Phoenix.Managers.Tests;

public class HardwareDisconnectTests
{
    /// <summary>
    /// The fitting software disconnects the connected hearing aid through its hardware facade (227's adapter to the HAL),
    /// with the HAL's own option and with the user's disconnect (Soft): the disconnect reaches the instrument's medium.
    /// </summary>
    [Theory]
    [InlineData(DisconnectOption.Disconnect)]
    [InlineData(DisconnectOption.Soft)]
    public async Task ADisconnectThroughTheHardwareFacadeReachesTheHearingAid(DisconnectOption option)
    {
        var host = DetectConnectTests.Compose();
        await DetectConnectTests.FitAsync(host);
        await DetectConnectTests.ConnectAsync(host, await DetectConnectTests.DetectAsync(host));
        Assert.True(host.Get<IMediumConnectionStorage>().TryFindMediumConnectionForRead(DetectConnectTests.SessionId, out var medium));
        var halSession = medium.MediumConnectionId;
        Assert.True(await host.Medium.IsConnectedAsync(halSession, "Left"));

        await host.Get<Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.IHIConnectionManager>().DisconnectAsync(halSession, "Left", option);

        Assert.False(await host.Medium.IsConnectedAsync(halSession, "Left"));
    }
}
