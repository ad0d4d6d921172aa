/*
 * Turns an instrument's HiUpdateData into a FirmwareUpdatePackage asynchronously, the only
 * operation this contract offers.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdatePackage;
namespace Syrora.OneApp.Module.WFU.Core.UpdatePackageBuilder;

public interface IFirmwareUpdatePackageBuilder
{
    Task<FirmwareUpdatePackage> CreateFirmwareUpdatePackageAsync(HiUpdateData hiUpdateData);
}
