using System.Xml.Linq;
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
    private static (IChipService, HearingInstrumentMediumService) Create()
    {
        var medium = new HearingInstrumentMediumService(new HearingInstrumentDevice(), "Left");
        var services = new ServiceCollection();
        new Syrora.MpHal.Logging.Composition.ContainerConfiguration().Configure(services);
        new Syrora.MpHal.MetaxRuntimeModel.Composition.ContainerConfiguration().Configure(services);
        new Syrora.MpHal.EffectsTransformationEngine.Composition.ContainerConfiguration().Configure(services);
        new Syrora.MpHal.HiidTransformationEngine.Composition.ContainerConfiguration().Configure(services);
        new Syrora.MpHal.WorkflowProcessor.Composition.ContainerConfiguration().Configure(services);
        new Syrora.MpHal.ChipService.Composition.ContainerConfiguration().Configure(services);
        var model = TransformationEngineTests.CreateModel();
        services.AddSingleton<IMediumService>(medium);
        services.AddSingleton<ITransformationModelProvider>(model);
        services.AddSingleton<IActionModelProvider>(model);
        services.AddSingleton<IRuntimeModelProvider>(model);
        services.AddSingleton<IHiidModelProvider>(model);
        services.AddSingleton<ICborSerializer>(new CborSerializer());
        services.AddSingleton<IUtlServiceContractProvider, HostServices>();
        services.AddSingleton<IRemoteNegotiatedVersionProvider, HostServices>();
        services.AddSingleton<IRemoteAssistanceCloudProxy, HostServices>();
        return (services.BuildServiceProvider().GetRequiredService<IChipService>(), medium);
    }

    [Fact]
    public async Task Chip_service_opens_a_session_and_runs_a_command_through_its_queue_on_the_instrument()
    {
        var (chipService, medium) = Create();
        chipService.CreateSession("session", new SessionData { ApplicationId = 1 });
        await chipService.AssignMediumAsync("session", "Name=Wired;SerialNo=7", CancellationToken.None);
        var openedOnMedium = await medium.IsOpenAsync("session");
        await chipService.AddOrUpdateDetectedInstrumentAsync("session", medium.Port, new InstrumentDetails());

        var results = await chipService.ExecuteChipCommandsAsync("session", medium.Port, new DetectInfoServiceVersionChipCommand(), new IdentifyChipCommand());

        Assert.True(openedOnMedium);
        Assert.True(await medium.IsConnectedAsync("session", medium.Port));
        var identification = Assert.IsType<IdentifyChipCommand>(results[1]).Parameters;
        Assert.NotEmpty(identification);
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

        Assert.False(await medium.IsConnectedAsync("session", medium.Port));
    }

    /// <summary>
    /// Host services: the service contracts the configuration model holds (an empty detect-info contract); the cloud is not used.
    /// </summary>
    private sealed class HostServices : IUtlServiceContractProvider, IRemoteNegotiatedVersionProvider, IRemoteAssistanceCloudProxy
    {
        public UtlServiceContract[] GetCompatibleUtlServiceContracts((uint serviceId, Version version)[] services) => [];
        public UtlServiceContract GetCompatibleUtlServiceContract(uint serviceId, Version version) => new()
        {
            Identification = new UtlServiceIdentification { ServiceName = "detect_info", ServiceId = serviceId, Version = version },
            Document = XElement.Parse($"<contract><service serviceId=\"{serviceId}\" /></contract>"),
        };
        public Version GetNegotiatedVersion() => new(24, 2);
        public Task OpenChannelAsync(string remoteAssistanceId, string channelId, IRemoteAssistanceCloudProxyCallback callback) => throw new NotSupportedException();
        public Task OpenChannelAsync(string remoteAssistanceId, string channelId, IRemoteAssistanceCloudProxyCallback callback, TimeSpan faultTimeout) => throw new NotSupportedException();
        public Task<MessageResponse> SendMessageAsync(string remoteAssistanceId, string channelId, MessageRequest message) => throw new NotSupportedException();
        public Task CloseChannelAsync(string remoteAssistanceId, string channelId) => throw new NotSupportedException();
        public Task ClearChannelAsync(string remoteAssistanceId, string channelId, CancellationToken cancellationToken) => throw new NotSupportedException();
    }
}
