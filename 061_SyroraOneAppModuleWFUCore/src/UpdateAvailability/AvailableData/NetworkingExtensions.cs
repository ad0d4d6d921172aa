/*
 * Maps the update-availability response DTO to the domain model: firmware fields go into a
 * FirmwarePackageData with the four version fields normalized, and the package uid, release note
 * and blob content URL are passed alongside.
 */
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdatePackage;
using Syrora.OneApp.Module.WFU.Core.Networking.Api;

namespace Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;

public static class NetworkingExtensions
{
    public static UpdateAvailableNetworkData ToDomainModel(
        this AvailableUpdatePackageResponseDto responseDto)
    {
        // Arguments are positional, so their order must match the FirmwarePackageData constructor.
        FirmwarePackageData firmwarePackageData = new(
            responseDto.ProductCategory,
            responseDto.InternalInstrumentBrand,
            responseDto.InternalInstrumentModel,
            responseDto.BrandedProductModelVersion,
            responseDto.GenericModel,
            responseDto.GenericModelVersion,
            responseDto.HardwarePlatformConfiguration,
            responseDto.HardwarePlatformConfigurationVersion,
            ConvertVersionString(responseDto.MaintenanceAppVersion),
            ConvertVersionString(responseDto.PrimaryAppVersion),
            ConvertVersionString(responseDto.ReleasePackageVersion),
            ConvertVersionString(responseDto.SoftwareRevisionString));

        return new UpdateAvailableNetworkData(
            firmwarePackageData,
            responseDto.UpdatePackageUid,
            responseDto.ReleaseNote,
            responseDto.Blob.ContentURL);
    }

    /// <summary>
    /// Strips surrounding brackets and turns every comma into a dot, so "[1,2,3]" becomes "1.2.3".
    /// </summary>
    private static string ConvertVersionString(this string version)
    {
        return version
            .Trim('[', ']')
            .Replace(',', '.');
    }
}
