/*
 * Pairs a region with its instances indexed by name. ToDictionary throws if two instances share a
 * name or a name is null.
 */
namespace Syrora.MpHal.MetaxRuntimeModel;

using System.Collections.Generic;
using System.Linq;

internal class RegionDefinition
{
    public Region Region { get; private set; }

    public IDictionary<string, RegionInstance> RegionInstances { get; private set; }

    public RegionDefinition(Region region)
    {
        this.Region = region;

        this.RegionInstances = region.Instances.ToDictionary(r => r.Name);
    }
}
