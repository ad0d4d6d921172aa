/*
 * Holds one stored record of update network data for many instruments, keyed by serial number,
 * under a single id. The JSON constructor lets the record be rebuilt from storage.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;

namespace Syrora.OneApp.Module.WFU.Core.UpdateDataCache;

public sealed class HiUpdateDataStoreable : IStoreable
{
    [JsonConstructor]
    public HiUpdateDataStoreable(Guid id, Dictionary<string, UpdateAvailableNetworkData> updateNetworkData)
    {
        Id = id;
        UpdateNetworkData = updateNetworkData;
    }

    public Guid Id { get; }

    /// <summary>
    /// UpdateAvailableNetworkData - key is serial number
    /// </summary>
    public Dictionary<string, UpdateAvailableNetworkData> UpdateNetworkData { get; }
}
