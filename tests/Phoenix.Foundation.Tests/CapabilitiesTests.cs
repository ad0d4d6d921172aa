/*
 * Checks the composed ICapabilitiesService against a local CapabilityServer listening at the URL
 * from the configured CCS environment. It publishes one capability, registers it with a default
 * country and payload, and fetches it. A capability that was never published must come back as an
 * error with 404. The server's recorded request shows that the country and the registration
 * payload were sent in the body.
 */
using CcsCapabilityService.StandIn;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.Foundation.Tests;

[Collection("AppSettings")]
public class CapabilitiesTests
{
    [Fact]
    public async Task ComposedCapabilitiesServiceFetchesARegisteredCapabilityFromTheConfiguredEnvironment()
    {
        // The "CcsEnvironment" setting the provider reads picks the loopback environment.
        AppSettings.Set("CcsEnvironment", "Local");

        var services = new ServiceCollection();
        // The container configuration registers the services this test resolves, including the CCS
        // configuration provider and the capabilities service.
        new Galmeria.Phoenix.Configuration.Composition.ContainerConfiguration().Configure(services);
        using var provider = services.BuildServiceProvider();
        // The Url element of the chosen environment's configuration is where the local server has
        // to listen.
        var address = provider.GetRequiredService<ICcsConfigurationProvider>().GetCcsEnvironmentConfiguration().Element("Url")!.Value;
        using var server = new CapabilityServer(address);
        server.Publish("ProductConfigurationService", new Version(1, 0), new { baseUrl = "http://127.0.0.1:1/pcs" });
        var capabilities = provider.GetRequiredService<ICapabilitiesService>();

        await capabilities.SetDefaultCountry("DK");
        await capabilities.RegisterCapability("ProductConfigurationService", new Version(1, 0), new { Environment = "prod" });
        var pcs = await capabilities.GetCapability<PcsCapability>("ProductConfigurationService", "prod");
        // "identity" was never published, so the result is Error with NotFound.
        var missing = await capabilities.GetCapability<PcsCapability>("identity");

        Assert.Equal(ServiceResult.Success, pcs.Result);
        Assert.Equal("http://127.0.0.1:1/pcs", pcs.ResponseData.baseUrl);
        Assert.Equal(ServiceResult.Error, missing.Result);
        Assert.Equal(System.Net.HttpStatusCode.NotFound, missing.ResponseStatusCode);
        // Exactly one recorded request names the capability and version as
        // "ProductConfigurationService/1.0". Its body combines the default country with the
        // registration payload.
        var request = Assert.Single(server.Requests, r => r.Capability == "ProductConfigurationService/1.0");
        Assert.Equal("DK", (string)request.Body["country"]);
        Assert.Equal("prod", (string)request.Body["Environment"]);
    }
}
