using HearingInstrument.StandIn;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.MetaxRuntimeModel.Cbor;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.Ninjago.Protocol.UTL;

namespace DeviceLayer.Engines.Tests;

public class ChipServiceTests
{
    [Fact]
    public async Task Chip_service_opens_and_closes_a_session_on_the_instrument_medium()
    {
        var medium = new HearingInstrumentMediumService(new HearingInstrumentDevice(), "Left");
        var services = new ServiceCollection();
        new Syrora.MpHal.Logging.Composition.ContainerConfiguration().Configure(services);
        new Syrora.MpHal.ChipService.Composition.ContainerConfiguration().Configure(services);
        var model = TransformationEngineTests.CreateModel();
        services.AddSingleton<IMediumService>(medium);
        services.AddSingleton<IRuntimeModelProvider>(model);
        services.AddSingleton<IHiidModelProvider>(model);
        services.AddSingleton<ICborSerializer>(new CborSerializer());
        services.AddSingleton<IUtlServiceContractProvider, HostServices>();
        services.AddSingleton<IRemoteNegotiatedVersionProvider, HostServices>();
        services.AddSingleton<IRemoteAssistanceCloudProxy, HostServices>();
        services.AddSingleton<IChipAccessorFactory, HostServices>();
        var chipService = services.BuildServiceProvider().GetRequiredService<IChipService>();

        chipService.CreateSession("session", new SessionData { ApplicationId = 1 });
        await chipService.AssignMediumAsync("session", "Name=Wired;SerialNo=7", CancellationToken.None);
        var openAfterAssign = await medium.IsOpenAsync("session");
        await chipService.CloseSessionAsync("session");

        Assert.True(openAfterAssign);
        Assert.False(await medium.IsOpenAsync("session"));
    }

    /// <summary>
    /// Host services a session open does not use (cloud, negotiated version, service contracts, chip accessors).
    /// </summary>
    private sealed class HostServices : IUtlServiceContractProvider, IRemoteNegotiatedVersionProvider, IRemoteAssistanceCloudProxy, IChipAccessorFactory
    {
        public UtlServiceContract[] GetCompatibleUtlServiceContracts((uint serviceId, Version version)[] services) => throw new NotSupportedException();
        public UtlServiceContract GetCompatibleUtlServiceContract(uint serviceId, Version version) => throw new NotSupportedException();
        public Version GetNegotiatedVersion() => new(24, 2);
        public Task OpenChannelAsync(string remoteAssistanceId, string channelId, IRemoteAssistanceCloudProxyCallback callback) => throw new NotSupportedException();
        public Task OpenChannelAsync(string remoteAssistanceId, string channelId, IRemoteAssistanceCloudProxyCallback callback, TimeSpan faultTimeout) => throw new NotSupportedException();
        public Task<MessageResponse> SendMessageAsync(string remoteAssistanceId, string channelId, MessageRequest message) => throw new NotSupportedException();
        public Task CloseChannelAsync(string remoteAssistanceId, string channelId) => throw new NotSupportedException();
        public Task ClearChannelAsync(string remoteAssistanceId, string channelId, CancellationToken cancellationToken) => throw new NotSupportedException();
        public Task<ICoreChipAccessor> Create(IMediumService mediumService, IHICommandEventFactoryProvider commandEventFactoryProvider, IUtlMetadataHandlerSwitch utlMetadataHandlerSwitch, string mediumSessionId, string port) => throw new NotSupportedException();
        public IMemoryChipAccessor Create(ICoreChipAccessor coreChipAccessor) => throw new NotSupportedException();
    }
}
