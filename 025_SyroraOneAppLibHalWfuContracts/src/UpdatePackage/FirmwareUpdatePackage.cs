/*
 * Bundles a device serial number with a firmware package's JSON content and its descriptive data;
 * IWfuManager.UpdateHiAsync takes a collection of these.
 */
namespace Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdatePackage;

public sealed class FirmwareUpdatePackage
{
    /// <summary>
    /// References are stored as passed, without null checks.
    /// </summary>
    public FirmwareUpdatePackage(string serialNumber, FirmwarePackageContent firmwarePackageContent, FirmwarePackageData firmwarePackageData)
    {
        SerialNumber = serialNumber;
        FirmwarePackageContent = firmwarePackageContent;
        FirmwarePackageData = firmwarePackageData;
    }

    public string SerialNumber { get; }
    public FirmwarePackageContent FirmwarePackageContent { get; }
    public FirmwarePackageData FirmwarePackageData { get; }
}
