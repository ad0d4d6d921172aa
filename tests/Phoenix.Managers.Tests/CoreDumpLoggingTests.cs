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

public class CoreDumpLoggingTests
{
    /// <summary>
    /// The core-dump logging engine (206) with the fitting software's capabilities service (285), set to the capability
    /// service's loopback environment (its "CcsEnvironment" app setting), where the stand-in service publishes the cloud's
    /// endpoint; the capability is registered as the start's preloader registers it.
    /// </summary>
    private static async Task<(ServiceProvider Provider, CapabilityServer Ccs)> Compose(CoreDumpCloud cloud)
    {
        var configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        configuration.AppSettings.Settings.Remove("CcsEnvironment");
        configuration.AppSettings.Settings.Add("CcsEnvironment", "Local");
        configuration.Save(ConfigurationSaveMode.Modified);
        ConfigurationManager.RefreshSection("appSettings");
        var services = Composition.Services(typeof(Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngine.CoreDumpLoggingService).Assembly);
        new Galmeria.Phoenix.Configuration.Composition.ContainerConfiguration().Configure(services);
        var provider = services.BuildServiceProvider();
        var ccs = new CapabilityServer(provider.GetRequiredService<ICcsConfigurationProvider>().GetCcsEnvironmentConfiguration().Element("Url")!.Value);
        ccs.Publish("coredumplogging", new Version(1, 0), JObject.Parse("{\"api\":{\"endpoint\":\"http://127.0.0.1:" + cloud.Port + "\",\"Ocp-Apim-Subscription-Key\":\"key-1\"}}"));
        await provider.GetRequiredService<ICapabilitiesService>().RegisterCapability("coredumplogging", new Version(1, 0));
        return (provider, ccs);
    }

    [Fact]
    public async Task OnlyCoreDumpsNewerThanTheCloudsLastOneAreUploaded()
    {
        using var cloud = new CoreDumpCloud(lastStoredId: 3);
        var (provider, ccs) = await Compose(cloud);
        using var _ = ccs;
        using var __ = provider;
        var service = provider.GetRequiredService<ICoreDumpLoggingService>();
        var info = new CoreDumpInstrumentInfo("SN123", 5, new Version(2, 1), new Version(24, 1, 0));
        var dumps = new CoreDumpData(new[] { new RawCoreDump(2, new byte[] { 1 }), new RawCoreDump(4, new byte[] { 2 }), new RawCoreDump(5, new byte[] { 3 }) }, 7, "{\"Model\":\"X\"}");

        await service.UploadCoreDumpsToCloud("session", StrictSide.Left, info, dumps, true);

        Assert.Equal(new[] { "/GetLastStoredCoreDump", "/LogCoreDumpData" }, cloud.Requests.Select(r => r.Path));
        Assert.All(cloud.Requests, r => Assert.Equal("key-1", r.Key));
        var logged = Newtonsoft.Json.Linq.JObject.Parse(cloud.Requests[1].Body);
        Assert.Equal(new[] { 4, 5 }, logged["Items"]!.Select(i => (int)i["CoreDumpId"]!));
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
