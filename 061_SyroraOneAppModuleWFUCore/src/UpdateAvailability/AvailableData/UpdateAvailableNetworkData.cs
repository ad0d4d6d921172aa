/*
 * Immutable update-availability data built from the network response: the firmware package
 * description, its uid, release note and the URL to download the package content, set once through
 * the primary constructor.
 */
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdatePackage;

namespace Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;

public class UpdateAvailableNetworkData(
    FirmwarePackageData firmwarePackageData,
    string updatePackageUid,
    string releaseNote,
    string contentUrl)
{
    public FirmwarePackageData FirmwarePackageData { get; } = firmwarePackageData;
    public string UpdatePackageUid { get; } = updatePackageUid;
    public string ReleaseNote { get; } = releaseNote;
    public string ContentUrl { get; } = contentUrl;
}
