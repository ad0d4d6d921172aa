/*
 * Checks the configuration services composed over the logging services: feature toggles and
 * component documents read from files, and the portfolio filter whose market comes from a
 * manufacturer info file. Both tests write their input files and set process-wide AppSettings
 * before building a provider, then delete what they wrote in finally blocks.
 */
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.Configuration.FeatureTogglesService.FsvmSource;
using Galmeria.Phoenix.Configuration.FeatureTogglesService.XmlSource;
using Galmeria.Phoenix.Configuration.PortfolioConfiguration;
using Syrora.MpConfig;
using Syrora.MpConfig.Core;
using Microsoft.Extensions.DependencyInjection;
using ILoggerFactory = Microsoft.Extensions.Logging.ILoggerFactory;

namespace Phoenix.Foundation.Tests;

/// <summary>
/// Tests in this collection run one at a time, which the process-wide AppSettings changes below
/// rely on.
/// </summary>
[Collection("AppSettings")]
public class ConfigurationTests
{
    [Fact]
    public void FeatureTogglesAndComponentConfigurationAreReadFromTheirFiles()
    {
        var togglesFile = Path.Combine(AppContext.BaseDirectory, "FeatureToggles.xml");
        // Written next to the test binaries before the provider is built; it names only
        // RemTurboMode and Locator, so the Tinnitus and AppleMFI results asserted below do not
        // come from this file.
        File.WriteAllText(togglesFile, "<FeatureToggles><FeatureToggle Name=\"RemTurboMode\" Enabled=\"true\" /><FeatureToggle Name=\"Locator\" Enabled=\"false\" /></FeatureToggles>");
        try
        {
            // The program composes the logging (284) and the configuration (285); the documents come from the
            // override folder its "ConfigurationDataOverridePath" setting names.
            AppSettings.Set("ConfigurationDataOverridePath", Path.Combine(AppContext.BaseDirectory, "ConfigurationData"));
            // The collection is taken unbuilt so the configuration registrations can be added to
            // it before a single provider is built.
            var services = CompositionTests.ComposeLoggingServices();
            new Galmeria.Phoenix.Configuration.Composition.ContainerConfiguration().Configure(services);
            using var provider = services.BuildServiceProvider();
            var featureToggles = provider.GetRequiredService<IQueryFeatureTogglesConfiguration>();
            var componentConfiguration = provider.GetRequiredService<IQueryComponentConfiguration>();

            var definition = componentConfiguration.GetConfigurationDocument("StateMachineEngine", "StandardFittingStateMachineDefinition");

            Assert.True(featureToggles.IsEnabled(FeatureName.RemTurboMode));
            Assert.False(featureToggles.IsEnabled(FeatureName.Locator));
            Assert.True(featureToggles.IsEnabled(FeatureName.Tinnitus));
            Assert.False(featureToggles.IsEnabled(FeatureName.AppleMFI));
            // Elements counts only the direct State children of StateDeclaration, so nested states
            // are not part of the 12.
            Assert.Equal(12, definition.Element("StateDeclaration").Elements("State").Count());
        }
        finally
        {
            File.Delete(togglesFile);
        }
    }

    /// <summary>
    /// The portfolio filter as the program composes it (285): the installed market comes from the manufacturer
    /// info file the "ManufacturerInfoLocation" setting names, the documents from the override folder.
    /// </summary>
    private static IFilterPortfolio ComposedPortfolio(string folder, string market)
    {
        // The file name carries the market, so the DK and US calls write separate files into one
        // folder; the XML is built by interpolation, so the market must be plain XML-safe text.
        var manufacturerInfo = Path.Combine(folder, $"ManufacturerInfo.{market}.xml");
        File.WriteAllText(manufacturerInfo, $"<ManufacturerInfo><MarketName>{market}</MarketName></ManufacturerInfo>");
        AppSettings.Set("ConfigurationDataOverridePath", folder);
        AppSettings.Set("ManufacturerInfoLocation", manufacturerInfo);
        var services = new ServiceCollection();
        new Galmeria.Phoenix.Configuration.Composition.ContainerConfiguration().Configure(services);
        // Each call builds a fresh collection and provider, so the returned filter reflects the
        // settings just set.
        return services.BuildServiceProvider().GetRequiredService<IFilterPortfolio>();
    }

    [Fact]
    public void TheInstalledMarketDecidesThePortfolioAndActivationCodesStayChecked()
    {
        // The GUID in "N" format is 32 hex digits without hyphens, which makes the folder unique
        // to this run.
        var folder = Path.Combine(Path.GetTempPath(), "h7-markets-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "PortfolioConfiguration.AvailableMarkets.xml"), "<AvailableMarkets><Market>DK</Market><Market>US</Market></AvailableMarkets>");
        File.WriteAllText(Path.Combine(folder, "PortfolioConfiguration.MarketPortfolioConfiguration.DK.xml"), "<MarketPortfolioConfiguration FullPortfolioSelectable=\"true\"><ConfigurableFeatures>HIPC.Style</ConfigurableFeatures></MarketPortfolioConfiguration>");
        File.WriteAllText(Path.Combine(folder, "PortfolioConfiguration.MarketPortfolioConfiguration.US.xml"), "<MarketPortfolioConfiguration><ConfigurableFeatures>HIPC.Style</ConfigurableFeatures></MarketPortfolioConfiguration>");
        try
        {
            var models = new[] { new VersionedModelInternal { InternalInstrumentModel = "Model1" } };
            var code = ActivationCodeEncryption.EncryptFeatureStringToActivationCode("1;2", ActivationAction.Activate).ActivationCode;
            // Only the last character changes: to X, or to F when it already is X, so the altered
            // code always differs from the original, e.g. a code ending in 7 ends in X instead.
            var alteredCode = code.Substring(0, code.Length - 1) + (code[^1] == 'X' ? 'F' : 'X');

            var fullPortfolioMarket = ComposedPortfolio(folder, "DK");
            Assert.Equal(models, fullPortfolioMarket.FilterPortfolio(models));
            Assert.False(fullPortfolioMarket.TryActivateInstruments(code, models).ValidCode);

            var filteredMarket = ComposedPortfolio(folder, "US");
            Assert.False(filteredMarket.TryActivateInstruments(alteredCode, models).ValidCode);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
