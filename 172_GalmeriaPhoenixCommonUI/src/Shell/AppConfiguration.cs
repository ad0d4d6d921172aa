/*
 * Resolves where the manufacturer info XML lives, reads five settings from it once at
 * construction, and writes a new selected language back on request. The constructor first turns
 * the configured location into a full path, then loads MarketName, BrandName, Customer,
 * DefaultLocale and InstallationMediaType from that file, and these properties are never refreshed
 * afterwards. SetLocale rewrites the same SelectedLanguage element that DefaultLocale is read
 * from, so a stored locale only shows up in DefaultLocale for an instance built later. Read
 * failures are logged as fatal and rethrown, while write failures are logged and swallowed.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using static System.FormattableString;

namespace Galmeria.Phoenix.CommonUI.Shell
{
    [Export(typeof(IAppConfiguration), IsSingleton = true)]
    public class AppConfiguration : IAppConfiguration
    {
        private IPhoenixApplicationSettings ApplicationSettings => applicationSettings.Value;

        /// <summary>
        /// Lazy, so the settings service is created only when GetManufacturerInfoPath first reads
        /// it, which happens inside this constructor.
        /// </summary>
        private readonly Lazy<IPhoenixApplicationSettings> applicationSettings;

        private const string ManufacturerInfoFileName = "ManufacturerInfo.xml";

        /// <summary>
        /// Stored as the media type when the MediaType element is absent or empty.
        /// </summary>
        private const string MissingMediaTypeValue = "Unknown";

        public string ManufacturerInfoPath { get; private set; }
        public string MarketName { get; private set; }
        public string BrandName { get; private set; }
        public string Customer { get; private set; }
        public string DefaultLocale { get; private set; }
        public string InstallationMediaType { get; private set; }

        [ImportingConstructor]
        public AppConfiguration(Lazy<IPhoenixApplicationSettings> appSettings)
        {
            applicationSettings = appSettings;
            // The path must be known before the file is read, so this order is fixed; an exception
            // from either call propagates out of the constructor.
            ManufacturerInfoPath = GetManufacturerInfoPath();
            (MarketName, BrandName, Customer, DefaultLocale, InstallationMediaType) =
                ReadDataFromManufacturerInfoFile(ManufacturerInfoPath);
        }

        /// <summary>
        /// Does nothing when the file is missing. SaveLocaleToXml wraps every failure in an
        /// XmlException, so catching that type alone keeps all save errors from reaching the
        /// caller.
        /// </summary>
        public void SetLocale(string localeId)
        {
            try
            {
                if (File.Exists(ManufacturerInfoPath))
                {
                    SaveLocaleToXml(localeId, ManufacturerInfoPath);
                }
            }
            catch (XmlException x)
            {
                this.Logger().Error("Exception thrown while storing locale in config file", x);
            }
        }

        private void SaveLocaleToXml(string localeId, string xmlFilePath)
        {
            try
            {
                XDocument xmlDoc;

                // The file is read through a read-only stream that is closed before Save reopens
                // the same path for writing.
                using (FileStream fileStream = new FileStream(xmlFilePath, FileMode.Open, FileAccess.Read))
                {
                    xmlDoc = XDocument.Load(fileStream);
                }

                XElement? selectedLanguageNode = xmlDoc.XPathSelectElement("/ManufacturerInfo/SelectedLanguage");
                // A document without a SelectedLanguage element makes this throw, and the catch
                // below turns that into an XmlException.
                selectedLanguageNode!.Value = localeId;

                xmlDoc.Save(xmlFilePath);
            }
            catch (Exception e)
            {
                throw new XmlException("Could not save " + localeId + " locale to file xml file: " + xmlFilePath, e);
            }
        }

        private string GetManufacturerInfoPath()
        {
            try
            {
                var manufacturerInfoPath = ApplicationSettings.LookupValue("ManufacturerInfoLocation");
                this.Logger().Info(Invariant($"{nameof(ManufacturerInfoPath)} : {manufacturerInfoPath}"));
                var directory = Path.GetDirectoryName(typeof(AppConfiguration).Assembly.Location);

                // Example with the assembly in C:\App: an empty setting gives
                // C:\App\ManufacturerInfo.xml, "Custom.xml" gives C:\App\Custom.xml, and
                // "D:\Cfg\Custom.xml" or "Cfg\Custom.xml" is returned unchanged.
                if (IsPathEmpty(manufacturerInfoPath))
                {
                    // Falls back to the current-directory marker when the assembly location has no
                    // directory part.
                    return Path.Combine(directory ?? @".\", ManufacturerInfoFileName);
                }

                if (IsPathWithoutDirectory(manufacturerInfoPath))
                {
                    return Path.Combine(directory!, manufacturerInfoPath);
                }

                return manufacturerInfoPath;
            }
            catch (Exception e)
            {
                this.Logger().Fatal("Exception thrown while getting path to ManufacturerInfo file from config file", e);
                throw;
            }
        }

        private static bool IsPathEmpty(string? path)
        {
            return string.IsNullOrEmpty(path);
        }

        private static bool IsPathWithoutDirectory(string path)
        {
            // A bare file name such as "Custom.xml" has an empty directory name, and that is what
            // selects the assembly-folder case in GetManufacturerInfoPath.
            return Path.GetDirectoryName(path)!.Length == 0;
        }

        private (string? MarketName, string? BrandName, string? Customer, string? DefaultLocale, string
            InstallationMediaType) ReadDataFromManufacturerInfoFile(string filePath)
        {
            // If the file does not exist, every value stays null and is returned as such,
            // including the media type.
            string? marketName = null, brandName = null, customer = null, defaultLocale = null, installationMediaType = null;

            try
            {
                this.Logger().Info(Invariant($"Looking for Manufaturer.xml at: {filePath}. Does it exist: {File.Exists(filePath)}"));
                if (File.Exists(filePath))
                {
                    using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        XDocument xmlDoc = XDocument.Load(fileStream);

                        // The first four elements are required: a missing one throws on the
                        // dereference, and the catch below logs that as fatal and rethrows, which
                        // fails construction.
                        marketName = xmlDoc.XPathSelectElement("/ManufacturerInfo/MarketName")!.Value;
                        brandName = xmlDoc.XPathSelectElement("/ManufacturerInfo/Brand")!.Value;
                        customer = xmlDoc.XPathSelectElement("/ManufacturerInfo/Customer")!.Value;
                        defaultLocale = xmlDoc.XPathSelectElement("ManufacturerInfo/SelectedLanguage")!.Value;
                        // MediaType alone is optional and falls back to the constant when it is
                        // absent or empty.
                        installationMediaType = xmlDoc.XPathSelectElement("ManufacturerInfo/MediaType")?.Value;
                        if(string.IsNullOrEmpty(installationMediaType)) { 
                            installationMediaType= MissingMediaTypeValue; 
                            }
                        this.Logger().Info(Invariant($"{nameof(MarketName)} : {marketName}"));
                    }
                }
            }
            catch (Exception e)
            {
                this.Logger().Fatal(Invariant($"Exception thrown while getting data from ManudacturerInfo file ({filePath})"), e);
                throw;
            }

            return (marketName, brandName, customer, defaultLocale, installationMediaType)!;
        }
    }
}
