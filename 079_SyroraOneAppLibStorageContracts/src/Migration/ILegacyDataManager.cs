/*
 * Reads legacy stored values by key asynchronously and clears the legacy storage.
 */
namespace Syrora.OneApp.Lib.Storage.Contracts.Migration
{
    public interface ILegacyDataManager
    {
        Task<string> ReadFromLegacyStorage(string key);

        void ClearLegacyStorage();
    }
}
