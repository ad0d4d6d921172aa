/*
 * Asynchronously unpacks a downloaded package into its firmware content, the contract's only
 * operation.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdatePackage;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;
namespace Syrora.OneApp.Module.WFU.Core.UpdatePackageBuilder.Extracting;

public interface IUpdatePackageExtractor
{
    Task<FirmwarePackageContent> UnpackDownloadedPackageAsync(DownloadedPackage package);
}
