/*
 * Tests the chip service composed over the hand-made instrument model, with a hearing-instrument
 * medium registered in the container so each command's traffic can be observed on it. Create
 * composes a fresh container per test and returns both the service and the medium. The tests drive
 * a session in a fixed order: create the session, assign the medium, report the detected
 * instrument on the medium's port, then run commands. The second test stops before the detection
 * step, and its command is refused without connecting.
 */
using HearingInstrument.StandIn;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.MetaxRuntimeModel.Cbor;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.Ninjago.Protocol.UTL;

namespace DeviceLayer.Engines.Tests;

public class ChipServiceTests
{
    /// <summary>
    /// Host runs inside Compose after the device layer's own registrations, so with the default
    /// provider this medium instance is the one resolved as IMediumService, and the test keeps a
    /// reference to read its state.
    /// </summary>
    private static (IChipService, HearingInstrumentMediumService) Create()
    {
        var medium = new HearingInstrumentMediumService(new HearingInstrumentDevice(), "Left");
        var model = TransformationEngineTests.CreateModel();
        model.Host = services =>
        {
            services.AddSingleton<IMediumService>(medium);
            RemoteSession(services);
        };
        return (model.Compose().GetRequiredService<IChipService>(), medium);
    }

    [Fact]
    public async Task Chip_service_opens_a_session_and_runs_a_command_through_its_queue_on_the_instrument()
    {
        var (chipService, medium) = Create();
        chipService.CreateSession("session", new SessionData { ApplicationId = 1 });
        await chipService.AssignMediumAsync("session", "Name=Wired;SerialNo=7", CancellationToken.None);
        var openedOnMedium = await medium.IsOpenAsync("session");
        // Registering the detected instrument on the medium's port is what lets the commands below
        // run; the second test leaves this out and gets a refusal.
        await chipService.AddOrUpdateDetectedInstrumentAsync("session", medium.Port, new InstrumentDetails());

        // Results come back in command order, so index 1 holds the identify command.
        var results = await chipService.ExecuteChipCommandsAsync("session", medium.Port, new DetectInfoServiceVersionChipCommand(), new IdentifyChipCommand());

        Assert.True(openedOnMedium);
        Assert.True(await medium.IsConnectedAsync("session", medium.Port));
        var identification = Assert.IsType<IdentifyChipCommand>(results[1]).Parameters;
        Assert.NotEmpty(identification);
        // A nonzero transfer count shows the commands actually went through the medium.
        Assert.True(medium.TransferCount > 0);
        await chipService.CloseSessionAsync("session");
        Assert.False(await medium.IsOpenAsync("session"));
    }

    [Fact]
    public async Task Session_command_is_refused_before_the_instrument_is_connected()
    {
        var (chipService, medium) = Create();
        chipService.CreateSession("session", new SessionData { ApplicationId = 1 });
        await chipService.AssignMediumAsync("session", "Name=Wired;SerialNo=7", CancellationToken.None);

        await Assert.ThrowsAsync<InvalidOperationException>(() => chipService.ExecuteChipCommandAsync("session", medium.Port, new ReadRawBinaryChipCommand()));

        // The refused command leaves the port unconnected.
        Assert.False(await medium.IsConnectedAsync("session", medium.Port));
    }

    /// <summary>
    /// The remote-session services as the fitting software's composition gives them to the device layer: the negotiated
    /// remote protocol version (227), the cloud proxy (227) over the remote-assistance cloud transport (565: logging
    /// through the business logic's transport logger, 255); the cloud relay is the stand-in in stubs/RemoteAssistanceCloudTransport.
    /// </summary>
    internal static void RemoteSession(IServiceCollection services)
    {
        services.AddSingleton<IRemoteNegotiatedVersionProvider, Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.HalRemoteNegotiatedVersionProvider>();
        // The transport is a singleton built once with its logger; the proxy below is transient,
        // so each resolution wraps that same transport.
        services.AddSingleton<Galmeria.RemoteAssistance.CloudTransportInterface.IRemoteAssistanceCloudTransport>(_ =>
            new Galmeria.RemoteAssistance.CloudTransport.RemoteAssistanceCloudTransportImplementation(new Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.CloudTransportLogger()));
        services.AddTransient<IRemoteAssistanceCloudProxy>(provider => new Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.RemoteAssistanceCloudTransportProxy(
            provider.GetRequiredService<Galmeria.RemoteAssistance.CloudTransportInterface.IRemoteAssistanceCloudTransport>()));
    }
}
