using System.Configuration;
using CcsCapabilityService.StandIn;
using Galmeria.Phoenix.Application.Bootstrapper;
using Galmeria.Phoenix.Application.Composition;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.Application.Tests;

/// <summary>Shares the program-wide service locator and log files with the other start tests: they run one at a time.</summary>
[Collection("Start")]
public class CapabilitiesPreloadTests
{
    /// <summary>The business-logic remote-assistance manager as far as the start asks it: remote assistance is not available.</summary>
    private sealed class NoRemoteAssistance : IRemoteAssistanceManager
    {
        public bool IsRemoteAssistanceAvailable() => false;
        public void UpdateConfiguration(Guid requestId) => throw new NotSupportedException();
        public void LogOnWithRequestId(Guid requestId) => throw new NotSupportedException();
        public void Connect(string fittingSessionId, string remoteAssistanceId, string brandName, string installationId) => throw new NotSupportedException();
        public void Disconnect(string fittingSessionId, Guid requestId) => throw new NotSupportedException();
        public void SendTextMessage(string fittingSessionId, string message) => throw new NotSupportedException();
        public void StartVisit(string fittingSessionId) => throw new NotSupportedException();
        public void EndVisit(string fittingSessionId) => throw new NotSupportedException();
        public string GetRemoteAssistanceId(string fittingSessionId) => throw new NotSupportedException();
        public string GetCloudAddress() => throw new NotSupportedException();
        public void UploadSettingsToInstrument(string fittingSessionId) => throw new NotSupportedException();
        public void RequestVideoCallData(string fittingSessionId) => throw new NotSupportedException();
        public void SendSelectedInstrumentsDetails(string fittingSessionId, Galmeria.Phoenix.Sideable<HearingInstrumentProgrammingState> visibleHearingInstrumentProgrammingState) => throw new NotSupportedException();
        public void SendDisconnectingStarted(string fittingSessionId) => throw new NotSupportedException();
        public void RestoreSessionToRemoteAssistanceUploadSnapshot(string fittingSessionId) => throw new NotSupportedException();
        public void SendRestartVideoSession(string fittingSessionId, string videoSessionId) => throw new NotSupportedException();
        public void SendPasswordResetRequest(Guid requestId, string email) => throw new NotSupportedException();
        public void SendMatchRegionRequest(Guid requestId, string endUserEmail) => throw new NotSupportedException();
        public bool HcpHasRegionAssigned() => throw new NotSupportedException();
        public bool IsEnabled() => throw new NotSupportedException();
    }

    [Fact]
    public void TheStartRegistersItsCapabilitiesWithTheCapabilityServiceOfTheConfiguredEnvironmentAndReadsTheProductConfigurationAddress()
    {
        var configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        configuration.AppSettings.Settings.Remove("CcsEnvironment");
        configuration.AppSettings.Settings.Add("CcsEnvironment", "Local");
        configuration.Save(ConfigurationSaveMode.Modified);
        ConfigurationManager.RefreshSection("appSettings");
        var services = new ServiceCollection();
        new Galmeria.Phoenix.Configuration.Composition.ContainerConfiguration().Configure(services);
        using var provider = services.BuildServiceProvider();
        var address = provider.GetRequiredService<ICcsConfigurationProvider>().GetCcsEnvironmentConfiguration().Element("Url")!.Value;
        using var server = new CapabilityServer(address);
        server.Publish(PcsCapability.CapabilityName, new Version(1, 0), new { baseUrl = "http://127.0.0.1:1/pcs", clientSecret = "reader" });

        var capabilities = provider.GetRequiredService<ICapabilitiesService>();
        new CCSCapabilitiesPreloader(capabilities, new NoRemoteAssistance()).PreloadCCSCapabilities();

        var until = DateTime.UtcNow.AddSeconds(10);
        while (server.Requests.Count < 3 && DateTime.UtcNow < until)
        {
            Thread.Sleep(20);
        }
        Thread.Sleep(200);
        Assert.Equal(new[] { "ProductConfigurationService/1.0", "coredumplogging/1.0", "esoftwareupdateservice/1.0" },
            server.Requests.Select(r => r.Capability).OrderBy(c => c, StringComparer.Ordinal));
        Assert.Equal("prod", (string)server.Requests.Single(r => r.Capability == "ProductConfigurationService/1.0").Body["Environment"]);

        // The brand's configuration provider reads the product configuration service's address from the preloaded capability.
        var pcs = new FittingSoftwarePcsConfigurationProvider(capabilities, null);
        Assert.Equal(new Uri("http://127.0.0.1:1/pcs"), pcs.BaseUrl);
        Assert.Equal("reader", pcs.ReaderSecret);
    }
}
