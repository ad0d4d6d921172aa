/*
 * Stores update data and consent keyed by serial number; saving returns a bool, the lookup's
 * nullable result allows for no stored data, and removal drops an entry.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;
namespace Syrora.OneApp.Module.WFU.Core.UpdateDataCache;

public interface IUpdateDataRepository
{
    Task<bool> TrySaveUpdateDataAsync(HiUpdateData hiUpdateData);
    Task<HiUpdateData?> TryGetUpdateDataAsync(string serialNumber);
    Task StoreUpdateConsentAsync(string serialNumber);
    Task<bool> IsConsentStoredAsync(string serialNumber);
    Task RemoveUpdateDataAsync(string serialNumber);
}
