/*
 * Immutable holder for the two JSON strings of a firmware package, one for the primary app and one
 * for the maintenance app.
 */
namespace Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdatePackage;

public sealed class FirmwarePackageContent
{
    public FirmwarePackageContent(string primaryAppJson, string maintenanceAppJson)
    {
        PrimaryAppJson = primaryAppJson;
        MaintenanceAppJson = maintenanceAppJson;
    }

    public string PrimaryAppJson { get; }
    public string MaintenanceAppJson { get; }
}
