/*
 * Turns update data into a firmware update package by unpacking its downloaded zip. It pairs the
 * contents with the serial number and with the firmware package data from the network data. A
 * failed unpack yields null.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdatePackage;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;
using Syrora.OneApp.Module.WFU.Core.UpdatePackageBuilder.Extracting;

namespace Syrora.OneApp.Module.WFU.Core.UpdatePackageBuilder;

internal sealed class FirmwareUpdatePackageBuilder : IFirmwareUpdatePackageBuilder
{
    private readonly IUpdatePackageExtractor _packageExtractor;

    public FirmwareUpdatePackageBuilder(IUpdatePackageExtractor packageExtractor)
    {
        _packageExtractor = packageExtractor;
    }

    public async Task<FirmwareUpdatePackage?> CreateFirmwareUpdatePackageAsync(HiUpdateData? hiUpdateData)
    {
        var firmwareContent =
            await _packageExtractor.UnpackDownloadedPackageAsync(hiUpdateData!.DownloadedPackage);

        // The extractor reports any unpack failure as null rather than throwing.
        if (firmwareContent is null)
        {
            return null;
        }

        return new FirmwareUpdatePackage(hiUpdateData.SerialNumber,
            firmwareContent,
            hiUpdateData.UpdateAvailableNetworkData.FirmwarePackageData);
    }
}
