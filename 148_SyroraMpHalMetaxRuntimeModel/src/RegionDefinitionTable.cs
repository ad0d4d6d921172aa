/*
 * Indexes region definitions two ways: regions by path, and every instance across all regions by
 * key and value. A caller can then find a region from its path or the active instance from a
 * control item.
 */
namespace Syrora.MpHal.MetaxRuntimeModel;

using System;
using System.Collections.Generic;
using System.Linq;

internal class RegionDefinitionTable
{
    private readonly Dictionary<string, RegionDefinition> regionDefinitions;
    private readonly Dictionary<RegionKey, RegionInstance> regionInstances;

    internal RegionDefinitionTable(IEnumerable<RegionDefinition> regionDefinitions)
    {
        // Duplicate region paths throw ArgumentException here.
        this.regionDefinitions = regionDefinitions.ToDictionary(r => r.Region.Path);

        var keyValueCollection = this.regionDefinitions.Values.SelectMany(r => r.RegionInstances.Values.Select(v => new { RegionKey = new RegionKey() { Key = v.Key, Value = v.Value }, Instance = v }));

        this.regionInstances = new Dictionary<RegionKey, RegionInstance>();

        // Indexer assignment lets a later instance with the same key and value replace an earlier
        // one instead of throwing.
        foreach (var keyValuePair in keyValueCollection)
        {
            this.regionInstances[keyValuePair.RegionKey] = keyValuePair.Instance;
        }
    }

    internal RegionInstance SelectRegionsInstance(IGenericValueElement item)
    {
        var regionKey = new RegionKey() { Key = item.Key, Value = item.Value };
        // A missing key throws with the key in the message; TrySelectRegionsInstance is the
        // non-throwing form.
        if (!this.regionInstances.TryGetValue(regionKey, out var regionInstance))
        {
            throw new InvalidOperationException("Region does not exists, index: " + regionKey);
        }

        return regionInstance;
    }

    internal bool TrySelectRegionsInstance(IGenericValueElement item, out RegionInstance regionInstance)
    {
        var regionKey = new RegionKey() { Key = item.Key, Value = item.Value };
        return this.regionInstances.TryGetValue(regionKey, out regionInstance);
    }

    internal Region SelectRegion(string path)
    {
        // Paths must match exactly, since the dictionary uses default string comparison.
        if (!this.regionDefinitions.TryGetValue(path, out var regionDefinition))
        {
            throw new InvalidOperationException("Region does not exists, path: " + path);
        }

        return regionDefinition.Region;
    }

    internal IEnumerable<RegionDefinition> GetRegions()
    {
        // Returns the dictionary's live value collection, not a copy.
        return this.regionDefinitions.Values;
    }
}
