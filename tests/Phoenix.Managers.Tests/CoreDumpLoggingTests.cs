using System.Configuration;
using CcsCapabilityService.StandIn;
using CoreDumpLoggingCloud.StandIn;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.CoreDump;
using Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace Phoenix.Managers.Tests;

[Collection("Capability service")]
public class CoreDumpLoggingTests
{
    /// <summary>
    /// The core-dump logging engine (206) with the fitting software's capabilities service (285), set to the capability
    /// service's loopback environment (its "CcsEnvironment" app setting), where the stand-in service publishes the cloud's
    /// endpoint; the capability is registered as the start's preloader registers it.
    /// </summary>
    private static async Task<(DryIoc.IContainer Provider, CapabilityServer Ccs)> Compose(CoreDumpCloud cloud)
    {
        UseLoopbackCapabilityService();
        // The fitting software's container: the business logic as 565 loads it, over the common (284) and configuration (285) services.
        var services = new ServiceCollection();
        new Galmeria.Phoenix.Common.Composition.Windows.ContainerConfiguration().Configure(services);
        new Galmeria.Phoenix.Configuration.Composition.ContainerConfiguration().Configure(services);
        var provider = (DryIoc.IContainer)FineTuning.Tests.Composition.FittingSoftwareContainer(services, new FineTuning.Tests.RecordingEventBroker());
        return (provider, await PublishAsync(provider, cloud));
    }

    /// <summary>
    /// The capability service's loopback environment (the "CcsEnvironment" app setting of the configuration's capabilities
    /// client, 285): the stand-in service there publishes the cloud's endpoint; the capability is registered as the start's
    /// preloader registers it.
    /// </summary>
    private static async Task<CapabilityServer> PublishAsync(IServiceProvider provider, CoreDumpCloud cloud)
    {
        var ccs = new CapabilityServer(provider.GetRequiredService<ICcsConfigurationProvider>().GetCcsEnvironmentConfiguration().Element("Url")!.Value);
        ccs.Publish("coredumplogging", new Version(1, 0), JObject.Parse("{\"api\":{\"endpoint\":\"http://127.0.0.1:" + cloud.Port + "\",\"Ocp-Apim-Subscription-Key\":\"key-1\"}}"));
        await provider.GetRequiredService<ICapabilitiesService>().RegisterCapability("coredumplogging", new Version(1, 0));
        return ccs;
    }

    private static void UseLoopbackCapabilityService()
    {
        var configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        configuration.AppSettings.Settings.Remove("CcsEnvironment");
        configuration.AppSettings.Settings.Add("CcsEnvironment", "Local");
        configuration.Save(ConfigurationSaveMode.Modified);
        ConfigurationManager.RefreshSection("appSettings");
    }

    /// <summary>
    /// The job: a hearing aid holding core dumps is connected with core-dump querying on and the fitter's error logging
    /// preference set; the connect flow (211) records the side's reading status, and the core-dump flow the facade's module
    /// (170) starts on ConnectCompleted (562's processor, composed as 565 loads the business logic) reads the dumps and sends
    /// the cloud only those newer than its last one.
    /// </summary>
    [Fact]
    public async Task OnlyCoreDumpsNewerThanTheCloudsLastOneAreUploaded()
    {
        using var cloud = new CoreDumpCloud(lastStoredId: 0);
        UseLoopbackCapabilityService();
        var host = DetectConnectTests.Compose();
        using var ccs = await PublishAsync(host.Services, cloud);
        await DetectConnectTests.FitAsync(host);
        // The instrument holds core dumps 0 and 1 (the latest, in NVRAM file 14), listed in the runtime NVRAM file's directory.
        byte[] dump = [0x8B, 0xAD, 1, 2, 3];
        int address = 14 * host.Device.NvramFileSize;
        host.Device.WriteNvramFile(14, 0, dump);
        host.Device.WriteNvramFile(DeviceLayer.Managers.Tests.InstrumentModel.RuntimeNvramFile, 24, [1, 0b11, 0, (byte)dump.Length, 0, 0, (byte)(address >> 8), (byte)address]);
        await DetectConnectTests.ConnectAsync(host, await DetectConnectTests.DetectAsync(host), coreDumpLogging: true);

        host.Get<Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingManager.ICoreDumpFlowProcessor>().StartCoreDumpFlow(DetectConnectTests.SessionId);
        await DeviceLayer.Managers.Tests.Host.WaitUntilAsync(() => cloud.Requests.Count == 2);

        Assert.Equal(new[] { "/GetLastStoredCoreDump", "/LogCoreDumpData" }, cloud.Requests.Select(r => r.Path));
        Assert.All(cloud.Requests, r => Assert.Equal("key-1", r.Key));
        var logged = Newtonsoft.Json.Linq.JObject.Parse(cloud.Requests[1].Body);
        Assert.Equal(new[] { 1 }, logged["Items"]!.Select(i => (int)i["CoreDumpId"]!));
    }

    [Fact]
    public async Task NothingIsLoggedWhenTheCloudCannotTellItsLastCoreDump()
    {
        using var cloud = new CoreDumpCloud(lastStoredId: 0, statusCode: 503);
        var (provider, ccs) = await Compose(cloud);
        using var _ = ccs;
        using var __ = provider;
        var service = provider.GetRequiredService<ICoreDumpLoggingService>();
        var info = new CoreDumpInstrumentInfo("SN123", 1, new Version(2, 1), new Version(24, 1, 0));
        var dumps = new CoreDumpData(new[] { new RawCoreDump(1, new byte[] { 1 }) }, 7, "{}");

        await service.UploadCoreDumpsToCloud("session", StrictSide.Right, info, dumps, true);

        Assert.Equal(new[] { "/GetLastStoredCoreDump" }, cloud.Requests.Select(r => r.Path));
    }

    [Fact]
    public async Task NothingIsLoggedWhenTheCloudKnowsEveryCoreDump()
    {
        using var cloud = new CoreDumpCloud(lastStoredId: 9);
        var (provider, ccs) = await Compose(cloud);
        using var _ = ccs;
        using var __ = provider;
        var service = provider.GetRequiredService<ICoreDumpLoggingService>();
        var info = new CoreDumpInstrumentInfo("SN123", 9, new Version(2, 1), new Version(24, 1, 0));
        var dumps = new CoreDumpData(new[] { new RawCoreDump(8, new byte[] { 1 }), new RawCoreDump(9, new byte[] { 2 }) }, 7, "{}");

        await service.UploadCoreDumpsToCloud("session", StrictSide.Left, info, dumps, true);

        Assert.Single(cloud.Requests);
    }
}
