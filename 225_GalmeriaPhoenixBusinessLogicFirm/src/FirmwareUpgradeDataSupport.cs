/*
 * Builds the identification data used to look up firmware update packages for a hearing
 * instrument, and copies the results of a downloaded package back onto the instrument's data.
 * CreateUpgradePackageIdentificationData starts from core fields derived from the instrument's
 * HIPC configuration through the shared queryHipcModel and upgrader configuration, then adds
 * instrument-specific versions, serial number and token. CreateHalUpgradePackageIdentificationData
 * maps that record into the DeviceUpdate type. The two UpdateInstrumentDataFromUpdatePackage
 * methods parse the package zip in V1 or V2 format and write the package, versions, release notes
 * and an availability flag onto InstrumentData. Lookup failures in the private helpers are logged
 * and fall back to 0 or null instead of throwing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    [Export(typeof(IFirmwareUpgradeDataSupport), IsSingleton = true)]
    internal class FirmwareUpgradeDataSupport : IFirmwareUpgradeDataSupport, ILoggable
    {
        /// <summary>
        /// Serves three purposes: it supplies version information, converts HIPC keys to integers,
        /// and is passed to V1 zip parsing to resolve the HI upgrade package.
        /// </summary>
        private readonly IQueryHipcModel queryHipcModel;
        private readonly IUpgraderConfiguration upgraderConfiguration;
        /// <summary>
        /// Optional injection; when absent, Logging returns null.
        /// </summary>
        private readonly Lazy<ILogging<FirmwareUpgradeDataSupport>> logging;
        /// <summary>
        /// Written into every identification record built by the core-data helper.
        /// </summary>
        private const string ApplicationType = "FittingSystem";

        public ILogging Logging => logging?.Value;

        [ImportingConstructor]
        public FirmwareUpgradeDataSupport(
            IQueryHipcModel queryHipcModel,
            IUpgraderConfiguration upgraderConfiguration,
            [Instance(IsOptional = true)] Lazy<ILogging<FirmwareUpgradeDataSupport>> logging = null)
        {
            this.queryHipcModel = queryHipcModel;
            this.upgraderConfiguration = upgraderConfiguration;
            this.logging = logging;
        }

        /// <summary>
        /// Throws for a null instrument. The locale passes straight through as LanguageTag and may
        /// be null.
        /// </summary>
        public UpdatePackageIdentificationData CreateUpgradePackageIdentificationData(InstrumentInfo instrument, string locale = null)
        {
            if (instrument == null)
            {
                throw new ArgumentNullException(nameof(instrument));
            }

            var basicData = CreateUpgradePackageIdentificationCoreData(instrument.HipcConfiguration, locale);

            basicData.BrandedProductModelVersion = instrument.BrandedProductModelVersion;
            // FirmwareVersion is accessed null-conditionally, so a missing firmware version hands
            // null to ConvertToCloudVersion.
            basicData.FinalImageVersion = StringFormatter.ConvertToCloudVersion(instrument.FirmwareVersion?.ToString());
            basicData.PrimaryAppVersion = StringFormatter.FormatAppVersion(instrument.PrimaryAppVersion);
            basicData.MaintenanceAppVersion = StringFormatter.FormatAppVersion(instrument.MaintenanceAppVersion);
            basicData.SerialNumber = StringFormatter.HandleNullSerial(instrument.Serial);
            // A non-empty token is reused. An empty token is replaced by a fresh GUID on every
            // call, so two calls for an instrument without a token produce different tokens.
            basicData.UpdateToken = instrument.FirmwareUpgradeToken == Guid.Empty ? Guid.NewGuid() : instrument.FirmwareUpgradeToken;

            return basicData;
        }

        /// <summary>
        /// Returns null for a null source instead of throwing. Only the listed fields are carried
        /// over. Serial number, update token, final image version, market and language tag are
        /// dropped, and SoftwareRevisionString comes from the argument rather than from the source.
        /// </summary>
        public DeviceUpdate.UpdatePackageIdentificationData CreateHalUpgradePackageIdentificationData(
            UpdatePackageIdentificationData source, string softwareRevisionString)
        {
            if (source == null)
            {
                return null;
            }

            return new DeviceUpdate.UpdatePackageIdentificationData
            {
                BrandedProductModelVersion = source.BrandedProductModelVersion,
                GenericModel = source.GenericModel,
                GenericModelVersion = source.GenericModelVersion,
                HardwarePlatformConfiguration = source.HardwarePlatformConfiguration,
                HardwarePlatformConfigurationVersion = source.HardwarePlatformConfigurationVersion,
                InternalInstrumentBrand = source.InternalInstrumentBrand,
                InternalInstrumentModel = source.InternalInstrumentModel,
                MaintenanceAppVersion = StringFormatter.FormatAppVersion(source.MaintenanceAppVersion),
                PrimaryAppVersion = StringFormatter.FormatAppVersion(source.PrimaryAppVersion),
                ProductCategory = source.ProductCategory,
                ReleasePackageVersion = source.ReleasePackageVersion,
                SoftwareRevisionString = softwareRevisionString
            };
        }

        /// <summary>
        /// Performs no null checks. The package, its identification data, and the instrument's
        /// IdentificationData and DetectedInstrument must all be non-null.
        /// </summary>
        public void UpdateInstrumentDataFromUpdatePackageV1(
            InstrumentData instrumentData, FirmwareUpdatePackage firmwareUpdatePackage)
        {
            var packageZipData =
                new PackageZipDataV1(
                    firmwareUpdatePackage.ZipData,
                    this.Log().CreateLogging<PackageZipDataV1>());

            // The package is resolved before the identification data is overwritten below, so it
            // is matched against the instrument's own identification values.
            instrumentData.HIUpgradePackage = packageZipData.GetHiUpgradePackage(instrumentData.IdentificationData, queryHipcModel);
            instrumentData.IdentificationData.UpdatePackageUid = firmwareUpdatePackage.UpdatePackageIdentificationData.UpdatePackageUid;
            instrumentData.IdentificationData.FinalImageVersion = firmwareUpdatePackage.UpdatePackageIdentificationData.FinalImageVersion;
            instrumentData.DetectedInstrument.FirmwareNewestVersionForUser = packageZipData.SoftwareRevision;
            instrumentData.DetectedInstrument.FinalImageVersionFromCloud =
                StringFormatter.DecodeCloudVersionString(firmwareUpdatePackage.UpdatePackageIdentificationData.FinalImageVersion);

            instrumentData.DetectedInstrument.FirmwareNews = firmwareUpdatePackage.ReleaseNotes;
            // Availability starts as the validity of the parsed zip.
            instrumentData.DetectedInstrument.UpdateAvailable = packageZipData.IsValid();

            if (instrumentData.HalDetectedInstrument is PhoenixCompleteInstrument instrument)
            {
                // Only for a PhoenixCompleteInstrument, the cloud final image version must also be
                // strictly newer. For example, equal versions turn a valid package into no update.
                // Other HAL instrument types keep zip validity alone.
                instrumentData.DetectedInstrument.UpdateAvailable &= instrumentData.DetectedInstrument.FinalImageVersionFromCloud > instrument.FinalImageVersion;
            }
        }

        /// <summary>
        /// Unlike V1, V2 decides availability from the primary app version. The scope decides
        /// whether the instrument's identification fields are replaced by the package's.
        /// </summary>
        public void UpdateInstrumentDataFromUpdatePackageV2(
            InstrumentData instrumentData, FirmwareUpdatePackage firmwareUpdatePackage, UpgradeScope scope)
        {
            var packageZipData =
                new PackageZipDataV2(
                    firmwareUpdatePackage.ZipData,
                    this.Log().CreateLogging<PackageZipDataV2>());

            instrumentData.IdentificationData.SoftwareRevisionString = packageZipData.SoftwareRevision;
            instrumentData.DetectedInstrument.FirmwareNewestVersionForUser = packageZipData.SoftwareRevision;
            instrumentData.DetectedInstrument.PrimaryAppVersionFromCloud =
                StringFormatter.DecodeCloudVersionString(firmwareUpdatePackage.UpdatePackageIdentificationData.PrimaryAppVersion);

            instrumentData.DetectedInstrument.FirmwareNews = firmwareUpdatePackage.ReleaseNotes;

            // The primary and maintenance app files from the zip are kept on the instrument data
            // alongside the revision string.
            instrumentData.PrimaryUpdatePackageJson = packageZipData.PrimaryAppFile;
            instrumentData.MaintenanceUpdatePackageJson = packageZipData.MaintenanceAppFile;

            // The HAL instrument must be a PhoenixCompleteInstrument here, because the cast is
            // unchecked. Demo flex instruments are offered the update when the cloud primary
            // version equals the installed one (>=). Other instruments get it only when the cloud
            // version is strictly newer.
            if (instrumentData.DetectedInstrument.IsDemoFlexInstrument)
            {
                instrumentData.DetectedInstrument.UpdateAvailable = packageZipData.IsValid() && instrumentData.DetectedInstrument.PrimaryAppVersionFromCloud >= ((PhoenixCompleteInstrument)instrumentData.HalDetectedInstrument).PrimaryAppFirmwareVersion;
            }
            else
            {
                instrumentData.DetectedInstrument.UpdateAvailable = packageZipData.IsValid() && instrumentData.DetectedInstrument.PrimaryAppVersionFromCloud > ((PhoenixCompleteInstrument)instrumentData.HalDetectedInstrument).PrimaryAppFirmwareVersion;
            }


            // Only the AllApps scope replaces the identification fields with the package's values.
            // Any other scope leaves them as they were, apart from SoftwareRevisionString.
            if (scope == UpgradeScope.AllApps)
            {
                instrumentData.IdentificationData.BrandedProductModelVersion = firmwareUpdatePackage.UpdatePackageIdentificationData.BrandedProductModelVersion;
                instrumentData.IdentificationData.GenericModel = firmwareUpdatePackage.UpdatePackageIdentificationData.GenericModel;
                instrumentData.IdentificationData.GenericModelVersion = firmwareUpdatePackage.UpdatePackageIdentificationData.GenericModelVersion;
                instrumentData.IdentificationData.HardwarePlatformConfiguration = firmwareUpdatePackage.UpdatePackageIdentificationData.HardwarePlatformConfiguration;
                instrumentData.IdentificationData.HardwarePlatformConfigurationVersion = firmwareUpdatePackage.UpdatePackageIdentificationData.HardwarePlatformConfigurationVersion;
                instrumentData.IdentificationData.InternalInstrumentBrand = firmwareUpdatePackage.UpdatePackageIdentificationData.InternalInstrumentBrand;
                instrumentData.IdentificationData.InternalInstrumentModel = firmwareUpdatePackage.UpdatePackageIdentificationData.InternalInstrumentModel;

                instrumentData.IdentificationData.MaintenanceAppVersion = StringFormatter.FormatAppVersion(firmwareUpdatePackage.UpdatePackageIdentificationData.MaintenanceAppVersion);
                instrumentData.IdentificationData.PrimaryAppVersion = StringFormatter.FormatAppVersion(firmwareUpdatePackage.UpdatePackageIdentificationData.PrimaryAppVersion);
            }
        }

        /// <summary>
        /// Version information is queried once and shared by two fields. Brand, generic model and
        /// platform are read as HIPC string properties and converted to integers, so any missing
        /// property ends up as 0.
        /// </summary>
        private UpdatePackageIdentificationData CreateUpgradePackageIdentificationCoreData(HipcConfiguration hipcConfiguration, string locale)
        {
            var hipcVersionInformation = queryHipcModel.GetVersionInformation(hipcConfiguration.ToHearingDeviceConfiguration());
            // FittingApplicationVersion and ApplicationVersion are both derived from the same
            // FittingSoftwareVersion. Scope is left null.
            var basicData = new UpdatePackageIdentificationData
            {
                ProductCategory = "HI",
                InternalInstrumentModel = ToIntValue(hipcConfiguration.ProductModel()),
                InternalInstrumentBrand = ToIntValue(GetStringProperty(hipcConfiguration, "HIPC.InternalInstrumentBrand")),
                GenericModel = ToIntValue(GetStringProperty(hipcConfiguration, "HIPC.GenericModel")),
                GenericModelVersion = hipcVersionInformation.GenericModelVersion,
                HardwarePlatformConfiguration = ToIntValue(GetStringProperty(hipcConfiguration, "HIPC.HardwarePlatform")),
                HardwarePlatformConfigurationVersion = hipcVersionInformation.HardwarePlatformConfigurationVersion,
                FittingApplicationVersion = StringFormatter.ConvertToCloudVersion(upgraderConfiguration.FittingSoftwareVersion),
                ApplicationVersion = StringFormatter.ConvertToCloudVersion(upgraderConfiguration.FittingSoftwareVersion),
                ApplicationType = ApplicationType,
                MarketInfo = upgraderConfiguration.MarketName,
                LanguageTag = locale,
                UpdateType = "MajorMinor",
                Style = hipcConfiguration.Style(),
                Scope = null
            };

            // Vent is set only for custom-style configurations and keeps its default otherwise.
            if (hipcConfiguration.IsCustom())
            {
                basicData.Vent = hipcConfiguration.Vent();
            }

            return basicData;
        }

        /// <summary>
        /// Converts a HIPC entity key to its HIID integer value through the model. On a failed
        /// lookup it logs and returns 0, so identification continues with a zero field rather than
        /// failing.
        /// </summary>
        private int ToIntValue(string key)
        {
            if (queryHipcModel.TryConvertHipcEntityToHiidProperty(key, out KeyValuePair<string, object> keyValuePair))
            {
                return Convert.ToInt32(keyValuePair.Value);
            }

            this.Log().Error($"Could not convert: {key}");

            return 0;
        }

        private string GetStringProperty(HipcConfiguration hipcConfiguration, string propertyName)
        {
            // A null configuration or property array is treated as empty. The first property with
            // a matching name must be a StringProperty with a non-null value; otherwise the method
            // logs an error and returns null.
            if (Array.Find(hipcConfiguration?.Properties ?? Array.Empty<PropertyBase>(), p => p.Name == propertyName) is StringProperty stringProperty
                && stringProperty.Value != null)
            {
                return stringProperty.Value;
            }

            this.Log().Error($"Property {propertyName} do not exists");

            return null;
        }
    }
}
