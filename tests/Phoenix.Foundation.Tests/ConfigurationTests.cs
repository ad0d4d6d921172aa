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

public class ConfigurationTests
{
    /// <summary>The host's configuration data address: only the folder of documents read from files.</summary>
    private sealed class OverrideFolder(string path) : IConfigurationDataAddressProvider
    {
        public string ConfigurationDataAddress => null;
        public string ConfigurationDataOverridePath { get; } = path;
    }

    [Fact]
    public void FeatureTogglesAndComponentConfigurationAreReadFromTheirFiles()
    {
        var togglesFile = Path.Combine(AppContext.BaseDirectory, "FeatureToggles.xml");
        File.WriteAllText(togglesFile, "<FeatureToggles><FeatureToggle Name=\"RemTurboMode\" Enabled=\"true\" /><FeatureToggle Name=\"Locator\" Enabled=\"false\" /></FeatureToggles>");
        try
        {
            using var logging = CompositionTests.ComposeLogging();
            var loggerFactory = logging.GetRequiredService<ILoggerFactory>();
            var togglesFileProvider = new FeatureTogglesXmlFileProvider(loggerFactory);
            var featureToggles = new FeatureTogglesService(new EmbeddedResourceFsvmNameMappingSource(), togglesFileProvider, togglesFileProvider,
                new Lazy<IQueryVariabilityModel>(() => null), loggerFactory);
            var documents = new ConfigurationBackendReaderService(null, loggerFactory, new OverrideFolder(Path.Combine(AppContext.BaseDirectory, "ConfigurationData")));
            var componentConfiguration = new ComponentConfigurationService(documents, featureToggles, loggerFactory);

            var definition = componentConfiguration.GetConfigurationDocument("StateMachineEngine", "StandardFittingStateMachineDefinition");

            Assert.True(featureToggles.IsEnabled(FeatureName.RemTurboMode));
            Assert.False(featureToggles.IsEnabled(FeatureName.Locator));
            Assert.True(featureToggles.IsEnabled(FeatureName.Tinnitus));
            Assert.False(featureToggles.IsEnabled(FeatureName.AppleMFI));
            Assert.Equal(5, definition.Element("StateDeclaration").Elements("State").Count());
        }
        finally
        {
            File.Delete(togglesFile);
        }
    }

    private sealed class MarketSetting(string market) : IPortfolioConfigurationServiceProvider
    {
        public string InstalledMarket { get; } = market;
    }

    [Fact]
    public void TheInstalledMarketDecidesThePortfolioAndActivationCodesStayChecked()
    {
        var folder = Path.Combine(Path.GetTempPath(), "h7-markets-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "PortfolioConfiguration.AvailableMarkets.xml"), "<AvailableMarkets><Market>DK</Market><Market>US</Market></AvailableMarkets>");
        File.WriteAllText(Path.Combine(folder, "PortfolioConfiguration.MarketPortfolioConfiguration.DK.xml"), "<MarketPortfolioConfiguration FullPortfolioSelectable=\"true\"><ConfigurableFeatures>HIPC.Style</ConfigurableFeatures></MarketPortfolioConfiguration>");
        File.WriteAllText(Path.Combine(folder, "PortfolioConfiguration.MarketPortfolioConfiguration.US.xml"), "<MarketPortfolioConfiguration><ConfigurableFeatures>HIPC.Style</ConfigurableFeatures></MarketPortfolioConfiguration>");
        try
        {
            var documents = new ConfigurationBackendReaderService(null, null, new OverrideFolder(folder));
            var models = new[] { new VersionedModelInternal { InternalInstrumentModel = "Model1" } };
            var code = ActivationCodeEncryption.EncryptFeatureStringToActivationCode("1;2", ActivationAction.Activate).ActivationCode;
            var alteredCode = code.Substring(0, code.Length - 1) + (code[^1] == 'X' ? 'F' : 'X');

            var fullPortfolioMarket = new PortfolioConfigurationService(documents, new OverrideFolder(folder), new MarketSetting("DK"), null, null, null, null);
            var filteredMarket = new PortfolioConfigurationService(documents, new OverrideFolder(folder), new MarketSetting("US"), null, null, null, null);

            Assert.Equal(models, fullPortfolioMarket.FilterPortfolio(models));
            Assert.False(fullPortfolioMarket.TryActivateInstruments(code, models).ValidCode);
            Assert.False(filteredMarket.TryActivateInstruments(alteredCode, models).ValidCode);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
