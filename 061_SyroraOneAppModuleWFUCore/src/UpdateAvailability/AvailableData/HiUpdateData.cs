/*
 * Groups a device serial number with its downloaded package and the network data for that package,
 * all fixed at construction in read-only properties.
 */
namespace Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;

public class HiUpdateData(
    DownloadedPackage downloadedPackage,
    UpdateAvailableNetworkData updateAvailableNetworkData,
    string serialNumber)
{
    public DownloadedPackage DownloadedPackage { get; } = downloadedPackage;
    public UpdateAvailableNetworkData UpdateAvailableNetworkData { get; } = updateAvailableNetworkData;

    public string SerialNumber { get; } = serialNumber;
}
