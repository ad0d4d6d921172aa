/*
 * Keeps the latest update-availability network data for each hearing instrument side in an
 * in-memory cache keyed by side name. Saves ignore null, so an empty result leaves earlier data in
 * place, and clearing is explicit per side or for both. GetData reads both sides into one content
 * object, with null for any side that has nothing stored.
 */
using Syrora.OneApp.Lib.InternalFramework.MemoryCache;
using Syrora.OneApp.Module.WFU.Core.Navigation.Context;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;

namespace Syrora.OneApp.Module.WFU.Core.UpdateAvailability;

public class UpdateAvailabilityDataHolder: IUpdateAvailabilityDataHolder
{
    private const string LeftKey = "Left";
    private const string RightKey = "Right";
    private readonly MemoryCache<UpdateAvailableNetworkData> _updateAvailableNetworkDataCache = new();

    public void SaveLeftData(UpdateAvailableNetworkData? hiData)
    {
        SaveData(hiData, LeftKey);
    }

    public void SaveRightData(UpdateAvailableNetworkData? hiData)
    {
        SaveData(hiData, RightKey);
    }

    public AvailabilityContent GetData()
    {
        var leftData = GetDataForHi(LeftKey);
        var rightData = GetDataForHi(RightKey);

        return new AvailabilityContent(leftData, rightData);
    }
    
    public void ClearData()
    {
        ClearLeftData();
        ClearRightData();
    }

    public void ClearLeftData()
    {
        _updateAvailableNetworkDataCache.TryRemoveValue(LeftKey);
    }

    public void ClearRightData()
    {
        _updateAvailableNetworkDataCache.TryRemoveValue(RightKey);
    }

    private UpdateAvailableNetworkData? GetDataForHi(string key)
    {
        return !_updateAvailableNetworkDataCache.TryGetValue(key, out var result)
            ? null
            : result;
    }

    private void SaveData(UpdateAvailableNetworkData? hiData, string key)
    {
        // A null result does not remove an existing entry. Stale data for a side goes away only
        // through ClearLeftData, ClearRightData or ClearData.
        if (hiData != null)
        {
            UpdateAvailableNetworkData data = hiData;
            _updateAvailableNetworkDataCache.AddOrUpdate(key, data);
        }
    }
}
