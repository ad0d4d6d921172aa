/*
 * Maps results of the MpConfig configuration library onto the like-named data types of the
 * hardware abstraction interfaces. Each method is either a property-by-property copy or an enum
 * cast, and the providers apply it to what a query-model call returns. The using aliases make the
 * bare type names refer to the interface-side types, so MpConfig types must be qualified
 * explicitly.
 */
using Syrora.MpConfig;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.HearingInstrumentContracts;
using CompatibilityInformation = Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes.CompatibilityInformation;
using HwTransformationsPackage = Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes.HwTransformationsPackage;
using ProdRegsTransformationsPackage = Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes.ProdRegsTransformationsPackage;

namespace Syrora.MpHal.HardwareAbstractionBridge.Extensions;

internal static class Converter
{
    /// <summary>
    /// Copies all thirteen identity and version fields one to one. A field added to either side
    /// must also be added here, or the target keeps its default value without any error.
    /// </summary>
    public static CompatibilityInformation ToCompatibilityInformation(MpConfig.CompatibilityInformation compatibilityInformation)
        => new()
        {
            Generation = compatibilityInformation.Generation,
            GenericModel = compatibilityInformation.GenericModel,
            FinalImageVersion = compatibilityInformation.FinalImageVersion,
            GenericModelVersion = compatibilityInformation.GenericModelVersion,
            HardwarePlatformConfiguration = compatibilityInformation.HardwarePlatformConfiguration,
            HiidInterfaceVersion = compatibilityInformation.HiidInterfaceVersion,
            MaintenanceAppVersion = compatibilityInformation.MaintenanceAppVersion,
            PrimaryAppVersion = compatibilityInformation.PrimaryAppVersion,
            ReleasePackageVersion = compatibilityInformation.ReleasePackageVersion,
            HardwarePlatformConfigurationVersion = compatibilityInformation.HardwarePlatformConfigurationVersion,
            ProdRegsMapVersion = compatibilityInformation.ProdRegsMapVersion,
            RuntimeCommandMapVersion = compatibilityInformation.RuntimeCommandMapVersion,
            RuntimeMemoryMapVersion = compatibilityInformation.RuntimeMemoryMapVersion
        };

    public static HiidInterfaceInfo ToHiidInterfaceInfo(HiidInterface hiidInterface)
        => new()
        {
            Document = hiidInterface.Document,
            Version = hiidInterface.Version
        };

    /// <summary>
    /// Carries the scope translation, transformation parts, package version and generation across
    /// for TransformationModelProvider.
    /// </summary>
    public static ProdRegsTransformationsPackage ToProdRegsTransformationsPackage(MpConfig.ProdRegsTransformationsPackage package)
        => new()
        {
            ScopeTranslation = package.ScopeTranslation,
            TransformationParts = package.TransformationParts,
            PackageVersion = package.PackageVersion,
            Generation = package.Generation
        };

    public static HwTransformationsPackage ToHwTransformationsPackage(MpConfig.HwTransformationsPackage package)
        => new()
        {
            TransformationParts = package.TransformationParts,
            PackageVersion = package.PackageVersion,
            Generation = package.Generation
        };

    /// <summary>
    /// The source's HiidVersion becomes Version, and Properties is passed across as is.
    /// </summary>
    public static HiidData ToHiidData(HiidConfiguration configuration)
        => new()
        {
            Properties = configuration.Properties,
            Version = configuration.HiidVersion
        };

    /// <summary>
    /// Plain enum cast, so members map by underlying numeric value, not by name, and both enums
    /// must keep the same numbering. A number with no matching member still converts without error.
    /// </summary>
    public static MpConfig.ApplicationType ToApplicationType(HardwareAbstractionInterfaces.DataTypes.ApplicationType applicationType)
        => (MpConfig.ApplicationType)applicationType;
}
