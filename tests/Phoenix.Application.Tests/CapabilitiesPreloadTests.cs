using System.Configuration;
using CcsCapabilityService.StandIn;
using Galmeria.Phoenix.Application.Bootstrapper;
using Galmeria.Phoenix.Application.Composition;
using DryIoc;
using Syrora.MpConfig.Core;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Phoenix.Application.Tests;

/// <summary>Shares the program-wide service locator and log files with the other start tests: they run one at a time.</summary>
[Collection("Start")]
public class CapabilitiesPreloadTests
{
    [Fact]
    public void TheStartRegistersItsCapabilitiesWithTheCapabilityServiceOfTheConfiguredEnvironmentAndReadsTheProductConfigurationAddress()
    {
        var configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        configuration.AppSettings.Settings.Remove("CcsEnvironment");
        configuration.AppSettings.Settings.Add("CcsEnvironment", "Local");
        configuration.Save(ConfigurationSaveMode.Modified);
        ConfigurationManager.RefreshSection("appSettings");
        var container = StartComposition.Compose();
        try
        {
            var address = container.Resolve<ICcsConfigurationProvider>().GetCcsEnvironmentConfiguration().Element("Url")!.Value;
            using var server = new CapabilityServer(address);
            server.Publish(PcsCapability.CapabilityName, new Version(1, 0), new { baseUrl = "http://127.0.0.1:1/pcs", clientSecret = "reader" });

            // The start's preloader, over the remote-assistance manager (255), which finds remote assistance available in the
            // brand's system variability model: the remote-assistance capabilities are registered too.
            // The system region it passes as default country comes from 170's GlobalizationSupport through the service locator:
            // Windows' kernel32 locale calls, not here (the locator is unset, so no default country is passed).
            var preloader = container.Resolve<ICCSCapabilitiesPreloader>();
            ServiceLocator.SetLocatorProvider(null);
            preloader.PreloadCCSCapabilities();

            var until = DateTime.UtcNow.AddSeconds(10);
            while (server.Requests.Count < 6 && DateTime.UtcNow < until)
            {
                Thread.Sleep(20);
            }
            Thread.Sleep(200);
            Assert.Equal(new[] { "ProductConfigurationService/1.0", "consent/2.0", "coredumplogging/1.0", "esoftwareupdateservice/1.0", "identity/3.0", "remoteassistance/3.0" },
                server.Requests.Select(r => r.Capability).OrderBy(c => c, StringComparer.Ordinal));
            Assert.Equal("prod", (string)server.Requests.Single(r => r.Capability == "ProductConfigurationService/1.0").Body["Environment"]);

            // The brand's configuration provider reads the product configuration service's address from the preloaded capability.
            var pcs = container.Resolve<IPcsConfigurationProvider>();
            Assert.Equal(new Uri("http://127.0.0.1:1/pcs"), pcs.BaseUrl);
            Assert.Equal("reader", pcs.ReaderSecret);
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }
}
