/*
 * Reads all upgrader settings once, during construction. The fitting software version comes from a
 * version XML file, the common data path and package folder from application settings, and the
 * market name and brand from a manufacturer info XML file. A flag that disables firmware upgrade
 * calls is also read. Any exception during this setup is logged as fatal and rethrown, so the
 * constructor fails instead of leaving partial data. The stored flag applies only to online mode;
 * offline mode always reports calls as enabled.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    /// <summary>
    /// Configuration for Upgrader based on external files
    /// </summary>
    [Export(typeof(IUpgraderConfiguration), IsSingleton = true)]
    internal class UpgraderConfiguration : IUpgraderConfiguration, ILoggable
    {
        /// <summary>
        /// Value taken from application config
        /// </summary>
        private bool areFirmwareUpgradeCallsDisabledInConfig;
        /// <summary>
        /// Although held as Lazy, the settings are read by InitializeProperties inside the
        /// constructor, so they are created together with this object.
        /// </summary>
        private readonly Lazy<IPhoenixApplicationSettings> applicationSettings;

        public ILogging Logging { get; private set; }

        public string CommonApplicationData { get; private set; }

        public string FittingSoftwareVersion { get; private set; }

        public string MarketName { get; private set; }

        public string UpdatePackageFolder { get; private set; }

        public string Manufacturer { get; private set; }

        private IPhoenixApplicationSettings ApplicationSettings { get { return this.applicationSettings.Value; } }

        [ImportingConstructor]
        public UpgraderConfiguration(
            Lazy<IPhoenixApplicationSettings> applicationSettings,
            ILogging<UpgraderConfiguration> logging = null)
        {
            this.applicationSettings = applicationSettings;
            this.Logging = logging;
            InitializeProperties();
        }

        private void InitializeProperties()
        {
            try
            {
                // ApplicationVersionLocation names the version XML file. A missing path or file
                // yields an empty version rather than an exception.
                this.FittingSoftwareVersion = GetFittingSoftwareVersion(ApplicationSettings.LookupValue("ApplicationVersionLocation"));
                this.Log().Info($"FittingSoftwareVersion : {this.FittingSoftwareVersion}");

                this.CommonApplicationData = ApplicationSettings.LookupValue("CommonApplicationData");

                var manufacturerInfoPath = ApplicationSettings.LookupValue("ManufacturerInfoLocation");
                this.Log().Info($"ManufacturerInfoPath : {manufacturerInfoPath}");
                this.Log().Info($"Looking for ManufacturerInfo.xml at: {manufacturerInfoPath}. Does it exist: {File.Exists(manufacturerInfoPath)}");

                // A missing file is only logged here. The file is opened further below, after the
                // path has been combined with the assembly folder.
                if (!File.Exists(manufacturerInfoPath))
                {
                    this.Log().Error("Manufacturer info file not found. FirmwareUpdater will not be able to run!");
                }

                // This call must come after CommonApplicationData is assigned, because
                // GetUpdatePackageFolder uses it as the base path.
                this.UpdatePackageFolder = GetUpdatePackageFolder();
                this.Log().Info($"UpdatePackageFolder {this.UpdatePackageFolder}");

                // Path.Combine returns the second part unchanged when it is absolute. An absolute
                // configured path is therefore used as is, while a relative one is resolved
                // against the assembly's folder.
                manufacturerInfoPath = Path.Combine(Path.GetDirectoryName(this.GetType().Assembly.Location), manufacturerInfoPath);

                using (var stream = new FileStream(manufacturerInfoPath, FileMode.Open, FileAccess.Read))
                {
                    XDocument doc = XDocument.Load(stream);
                    this.MarketName = doc.XPathSelectElement($"/ManufacturerInfo/MarketName")?.Value;
                    this.Log().Info($"MarketName : {this.MarketName}");

                    // Spaces are stripped from the brand, so "Ab Cd" becomes "AbCd". A missing
                    // element gives null, which is only logged.
                    this.Manufacturer = doc.XPathSelectElement($"/ManufacturerInfo/Brand")?.Value.Replace(" ", "");
                    if (string.IsNullOrEmpty(this.Manufacturer))
                    {
                        this.Log().Error("Manufacturer Name is not set. FirmwareUpdater will not be able to run!");
                    }

                    this.Log().Info($"Manufacturer : {this.Manufacturer}");
                }

                this.areFirmwareUpgradeCallsDisabledInConfig = GetFirmwareUpgradeCallsDisabledInConfig();
            }
            catch (Exception exception)
            {
                this.Log().Fatal($"Exception thrown while extracting data from config files", exception);
                throw;
            }
        }

        public bool AreFirmwareUpgradeCallsDisabled(UpdateMode preferredUpdateMode)
        {
            // Offline mode ignores the configuration flag, so offline calls are never reported as
            // disabled.
            if (preferredUpdateMode == UpdateMode.Offline)
            {
                return false;
            }

            return this.areFirmwareUpgradeCallsDisabledInConfig;
        }

        private string GetFittingSoftwareVersion(string applicationVersionPath)
        {
            if (string.IsNullOrEmpty(applicationVersionPath) || !System.IO.File.Exists(applicationVersionPath))
            {
                this.Log().Warn($"Could not find Application version info at path: [{applicationVersionPath}]. Version will be empty string!");

                return string.Empty;
            }

            // XmlSerializer reports malformed XML or a root element of another name as
            // InvalidOperationException. A missing ProductVersion makes ToString throw
            // NullReferenceException. Both are among the caught types, so they end in an empty
            // version instead of failing setup.
            try
            {
                var settings = new XmlReaderSettings();
                using (var file = XmlReader.Create(applicationVersionPath, settings))
                {
                    var root = new XmlRootAttribute("ApplicationVersion");
                    XmlSerializer serializer = new XmlSerializer(typeof(ApplicationVersion), root);
                    ApplicationVersion objectData = serializer.Deserialize(file) as ApplicationVersion;

                    return objectData.ToString();
                }
            }
            catch (Exception ex) when (ex is System.Security.SecurityException
                                    || ex is System.UriFormatException
                                    || ex is System.InvalidOperationException
                                    || ex is System.NullReferenceException)
            {
                this.Log().Error("Could not read version info. Version will be empty string!");
            }

            return string.Empty;
        }

        private string GetUpdatePackageFolder()
        {
            var basePath = this.CommonApplicationData;
            // With no UpgradePackageFolder setting and a base path X, the result is
            // X\FirmwareUpdater\FirmwarePackages.
            var folderName = this.ApplicationSettings.LookupValue("UpgradePackageFolder") ?? "FirmwarePackages";

            return Path.Combine(basePath, "FirmwareUpdater", folderName);
        }

        private bool GetFirmwareUpgradeCallsDisabledInConfig()
        {
            try
            {
                var value = this.ApplicationSettings.LookupValue("DisableFirmwareUpgradeCalls");
                if (value == null)
                {
                    return false;
                }

                // The bool converter accepts "true" or "false" regardless of case. Any other text
                // throws FormatException, which is not caught here; it reaches
                // InitializeProperties, where it is logged as fatal and rethrown.
                return (bool)(TypeDescriptor.GetConverter(typeof(bool)).ConvertFromString(value) ?? false);
            }
            catch (Exception ex) when (ex is ConfigurationErrorsException
                                    || ex is NotSupportedException)
            {
                return false;
            }
        }
    }
}
