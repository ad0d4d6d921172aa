/*
 * Node for a memory region that owns its region instances. Child lookup picks the single instance
 * whose key and value match one of the supplied control items and continues the search there.
 * Instancing returns the existing instances only when the region has a key. The lazily built
 * locator is content RAM only for program-cycle configuration or control regions.
 */
namespace Syrora.MpHal.MetaxRuntimeModel;

using System;
using System.Collections.Generic;
using System.Linq;

internal class Region : Node, ISopiLocatorProvider
{
    private readonly System.Lazy<Locator> locator;

    public RegionContentType RegionType { get; private set; }

    public ScopeTypes Scope { get; set; }

    public List<RegionInstance> Instances { get; set; }

    public Locator GetLocator()
    {
        return this.locator.Value;
    }

    public Region(RegionContentType regionType)
    {
        this.RegionType = regionType;
        this.Instances = new List<RegionInstance>();
        this.locator = new System.Lazy<Locator>(this.BuildLocator);
    }

    internal override bool TryGetChildNode(string[] names, int index, IEnumerable<IGenericValueElement> controlItems, out Node node)
    {
        // Depends on RegionKey equality. Example: instances (3,0) and (3,1) with item (3,1) select
        // (3,1). No overlap gives null, and more than one distinct match throws.
        var selectedRegionKey = this.Instances.Select(i => new RegionKey() { Key = i.Key, Value = i.Value })
            .Intersect(controlItems.Select(i => new RegionKey() { Key = i.Key, Value = i.Value }))
            .SingleOrDefault();

        if (selectedRegionKey == null)
        {
            node = null;
            return false;
        }

        // Re-finds the instance object for the matched key; two instances sharing that key and
        // value make SingleOrDefault throw.
        var instance = this.Instances.SingleOrDefault(i => i.Value == selectedRegionKey.Value && i.Key == selectedRegionKey.Key) ?? throw new InvalidOperationException();
        return instance.TryGetChildNode(names, index, out node);
    }

    protected override IEnumerable<Node> CreateInstance(IVariableValueIdFactory valueIdFactory, Node parent)
    {
        // A region without a key contributes no instances.
        if (!this.Key.HasValue)
        {
            return Enumerable.Empty<Node>();
        }

        return this.Instances;
    }

    private Locator BuildLocator()
    {
        // Every other category gets a null locator.
        return this.Category switch
        {
            Category.ProgramCycleConfigurationDefinition or Category.ProgramCycleControlDefinition =>
                new EffectContentRamLocator() { EffectKey = this.Key.Value }, // Should refer to content-RAM location!
            _ => null,
        };
    }
}
