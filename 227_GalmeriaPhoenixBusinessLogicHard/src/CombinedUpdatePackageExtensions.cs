/*
 * Converts a business-logic combined update package, and the identification data it carries, into
 * the hardware-abstraction layer's types of the same names. The package conversion hands its
 * nested identification data to the second method and copies the primary and maintenance package
 * JSON strings as they are. Neither method reshapes any value; each builds a new object by
 * assigning matching properties.
 */
using Syrora.MpHal.DeviceUpdateManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class CombinedUpdatePackageExtensions
    {
        internal static CombinedUpdatePackage ToHalType(
            this Galmeria.Phoenix.BusinessLogic.DeviceUpdate.CombinedUpdatePackage combinedUpdatePackage)
        {
            // A null IdentificationData still reaches the nested extension call, because extension
            // methods accept a null receiver; it then throws NullReferenceException when that
            // method reads the first property.
            return new CombinedUpdatePackage
                       {
                           IdentificationData = combinedUpdatePackage.IdentificationData.ToHalType(),
                           MaintenanceUpdatePackageJson = combinedUpdatePackage.MaintenanceUpdatePackageJson,
                           PrimaryUpdatePackageJson = combinedUpdatePackage.PrimaryUpdatePackageJson
                       };
        }

        /// <summary>
        /// Both parameter and return type are written with their full namespaces because the
        /// business-logic and hardware types share the simple name UpdatePackageIdentificationData.
        /// </summary>
        internal static Syrora.MpHal.DeviceUpdateManager.UpdatePackageIdentificationData ToHalType(
            this Galmeria.Phoenix.BusinessLogic.DeviceUpdate.UpdatePackageIdentificationData
                updatePackageIdentificationData)
        {
            // All twelve properties are copied by name with no conversion; a property added to
            // either type must be added here as well, or the hardware object keeps that property's
            // default.
            return new UpdatePackageIdentificationData
                       {
                           BrandedProductModelVersion = updatePackageIdentificationData.BrandedProductModelVersion,
                           GenericModel = updatePackageIdentificationData.GenericModel,
                           GenericModelVersion = updatePackageIdentificationData.GenericModelVersion,
                           HardwarePlatformConfiguration = updatePackageIdentificationData.HardwarePlatformConfiguration,
                           HardwarePlatformConfigurationVersion =
                               updatePackageIdentificationData.HardwarePlatformConfigurationVersion,
                           InternalInstrumentBrand = updatePackageIdentificationData.InternalInstrumentBrand,
                           InternalInstrumentModel = updatePackageIdentificationData.InternalInstrumentModel,
                           MaintenanceAppVersion = updatePackageIdentificationData.MaintenanceAppVersion,
                           PrimaryAppVersion = updatePackageIdentificationData.PrimaryAppVersion,
                           ProductCategory = updatePackageIdentificationData.ProductCategory,
                           ReleasePackageVersion = updatePackageIdentificationData.ReleasePackageVersion,
                           SoftwareRevisionString = updatePackageIdentificationData.SoftwareRevisionString
                       };
        }
    }
}
