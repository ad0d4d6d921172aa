/*
 * Tests ConfigurationModel for the Brand customer. The markets, the default language and the
 * package list come from embedded XML. The best language is chosen by walking culture parents and
 * then falling back. An upgrade is refused when ManufacturerInfo.xml in the TestMachine's company
 * folder records a different customer.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using Phoenix.Bootstrapper;

namespace Installer.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void BrandMarketsAndLanguagesComeFromTheEmbeddedXml()
        {
            using (var machine = new TestMachine())
            {
                var configuration = TestConfigurationModel.Create(machine, "Brand", null);

                Assert.Contains("en-GB", configuration.AvailableMarkets);
                Assert.Equal("en", configuration.DefaultLanguage);
                // The package ids must come back in exactly this order.
                Assert.Equal(new[] { "Base", "SoftwareUpdater", "SoundStudio", "SoundStudioContent" },
                    configuration.PackagesSettings.Elements("Package").Select(p => p.Attribute("Id").Value));
            }
        }

        [Fact]
        public void BestLanguageWalksCultureParentsThenFallsBackToDefault()
        {
            var languages = new[] { "en", "de", "nb" };

            // "de-AT" resolves to its parent "de", and "nn-NO" is expected to end at "nb". An
            // unparseable name falls to the supplied culture "de-CH" and its parent "de". For null
            // with "ja-JP", which has no listed ancestor, the default "en" is returned.
            Assert.Equal("de", ConfigurationModel.GetBestPossibleLanguage(languages, "de-AT", CultureInfo.InvariantCulture, "en"));
            Assert.Equal("nb", ConfigurationModel.GetBestPossibleLanguage(languages, "nn-NO", CultureInfo.InvariantCulture, "en"));
            Assert.Equal("de", ConfigurationModel.GetBestPossibleLanguage(languages, "xx-invalid", new CultureInfo("de-CH"), "en"));
            Assert.Equal("en", ConfigurationModel.GetBestPossibleLanguage(languages, null, new CultureInfo("ja-JP"), "en"));
        }

        [Fact]
        public void UpgradeOfAnotherRecordedCustomerIsIllegal()
        {
            using (var machine = new TestMachine())
            {
                // The recorded customer is "Other". The model for "Brand" must report an illegal
                // upgrade, while "OTHER" must not, so the comparison ignores case.
                Directory.CreateDirectory(Path.Combine(machine.CompanyFolder, "Common"));
                File.WriteAllText(Path.Combine(machine.CompanyFolder, "Common", "ManufacturerInfo.xml"),
                    "<ManufacturerInfo><Customer>Other</Customer><MarketName>de-DE</MarketName></ManufacturerInfo>");

                var logging = new ListLogging();
                Assert.True(TestConfigurationModel.Create(machine, "Brand", logging).IllegalUpgrade());
                Assert.False(TestConfigurationModel.Create(machine, "OTHER", logging).IllegalUpgrade());
                // Language and media are empty in the logged line because the file records only
                // customer and market.
                Assert.Contains("Pre-installed Customer: Other, Market: de-DE, Language: , Media: ", logging.Messages);
            }
        }
    }
}
