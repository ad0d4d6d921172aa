/*
 * Program-cycle configuration node that reports its region key and instance value from its parent.
 * When instantiated under a parent, it adds a per-instance wrapper that takes its name and
 * category from this definition. Its locator is built lazily from the parent's key and points to
 * content RAM.
 */
namespace Syrora.MpHal.MetaxRuntimeModel;

using System;
using System.Collections.Generic;
using System.Linq;

internal class ProgramCycleConfigDefinition : Node, IProgramCycleConfigDefinition, ISopiLocatorProvider
{
    private readonly System.Lazy<Locator> locator;

    public ProgramCycleConfigDefinition()
    {
        // Lazy defers reading Parent until GetLocator is first called. The parent's Key must have
        // a value then, or reading Value throws.
        this.locator = new System.Lazy<Locator>(() => new EffectContentRamLocator() { EffectKey = this.Parent.Key.Value });
    }

    public int? ParentKey
    {
        get
        {
            // A Region parent gives its own key, and a RegionInstance gives its prototype region's
            // key. Any other parent, or none, gives null.
            switch (this.Parent)
            {
                case Region region:
                    return region.Key;
                case RegionInstance instance:
                    return instance.Prototype.Key;
            }

            return null;
        }
    }

    public int? Value
    {
        get
        {
            // Only a RegionInstance parent supplies an index; otherwise this is null.
            return (this.Parent as RegionInstance)?.Value;
        }
    }

    public Locator GetLocator()
    {
        return this.locator.Value;
    }

    protected override IEnumerable<Node> CreateInstance(IVariableValueIdFactory valueIdFactory, Node parent)
    {
        if (parent == null)
        {
            // Without a parent there is nowhere to attach a wrapper, so nothing is created.
            return System.Linq.Enumerable.Empty<Node>();
        }

        var instance = new ProgramCycleConfigDefinitionWrapper(this)
        {
            Kind = "Pack",
            Prototype = this
        };
        parent.AddChild(instance);
        return new[] { instance };
    }
}
