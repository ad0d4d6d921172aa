/*
 * Stores, looks up and removes configuration records keyed by serial number. Each call reports
 * success as a bool, and a lookup returns the record through an out parameter.
 */
using Syrora.MpHal.ChipService.RemoteAssistance.DTO;

namespace Syrora.MpHal.ChipService.RemoteAssistance
{
    public interface IHIConfigurationStorage
    {
        bool StoreConfiguration(string serialNumber, HIConfigurationRecord configuration);
        bool TryGetConfiguration(string serialNumber, out HIConfigurationRecord configuration);
        bool TryRemoveConfiguration(string serialNumber);
    }
}
