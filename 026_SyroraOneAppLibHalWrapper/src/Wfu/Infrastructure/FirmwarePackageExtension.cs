/*
 * Converts the contract's firmware update packages into the HAL's HalUpdatePackages. Each package
 * is keyed by its serial number, and its identification data and its primary and maintenance JSON
 * are copied into a CombinedUpdatePackage. The public entry point drives two private
 * ConvertToHalModel overloads, one for each nested model.
 */
using System.Collections.Generic;
using System.Linq;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateInfo;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdatePackage;
using Syrora.MpHal.DeviceUpdateManager;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Wfu.Infrastructure;

internal static class FirmwarePackageExtension
{
    // Convert the firmware update packages to the format required by HAL.
    public static HalUpdatePackages ToHalUpdatePackages(this IEnumerable<FirmwareUpdatePackage> inputData)
    {
        // ToDictionary throws ArgumentException when two packages share a serial number and
        // ArgumentNullException on a null serial number, so each serial number may appear only
        // once. For example, packages for serials A and B yield two entries.
        var serialNumberToHal = inputData.ToDictionary(
            p => p.SerialNumber,
            p => p.ConvertToHalModel());

        var halUpdatePackages = new HalUpdatePackages(serialNumberToHal);
        return halUpdatePackages;
    }

    // Convert FirmwareUpdatePackage to CombinedUpdatePackage.
    private static CombinedUpdatePackage ConvertToHalModel(this FirmwareUpdatePackage firmwareUpdatePackage)
    {
        // Only the identification data goes through a conversion; the two JSON strings pass
        // through unchanged.
        var combinedUpdatePackage = new CombinedUpdatePackage
        {
            IdentificationData = firmwareUpdatePackage.FirmwarePackageData.ConvertToHalModel(),
            PrimaryUpdatePackageJson = firmwareUpdatePackage.FirmwarePackageContent.PrimaryAppJson,
            MaintenanceUpdatePackageJson = firmwareUpdatePackage.FirmwarePackageContent.MaintenanceAppJson
        };

        return combinedUpdatePackage;
    }

    // Convert FirmwarePackageData to UpdatePackageIdentificationData.
    private static UpdatePackageIdentificationData ConvertToHalModel(this FirmwarePackageData firmwarePackageData)
    {
        // Every field is copied one-to-one by name, with no validation. A field added to either
        // model must also be added here, or it keeps its default value.
        var updatePackageIdentificationData = new UpdatePackageIdentificationData
        {
            ProductCategory = firmwarePackageData.ProductCategory,
            InternalInstrumentBrand = firmwarePackageData.InternalInstrumentBrand,
            InternalInstrumentModel = firmwarePackageData.InternalInstrumentModel,
            BrandedProductModelVersion = firmwarePackageData.BrandedProductModelVersion,
            GenericModel = firmwarePackageData.GenericModel,
            GenericModelVersion = firmwarePackageData.GenericModelVersion,
            HardwarePlatformConfiguration = firmwarePackageData.HardwarePlatformConfiguration,
            HardwarePlatformConfigurationVersion = firmwarePackageData.HardwarePlatformConfigurationVersion,
            MaintenanceAppVersion = firmwarePackageData.MaintenanceAppVersion,
            PrimaryAppVersion = firmwarePackageData.PrimaryAppVersion,
            ReleasePackageVersion = firmwarePackageData.ReleasePackageVersion,
            SoftwareRevisionString = firmwarePackageData.SoftwareRevisionString
        };

        return updatePackageIdentificationData;
    }
}
