namespace Syrora.MpHal.MetaxRuntimeModel;

using System;

/// <summary>
/// Per-instance node created for a program-cycle configuration definition. It takes its name and
/// category from the definition, reads its key and index from its own parent, and locates its
/// content in NVRAM by the parent's key and instance value.
/// </summary>
internal class ProgramCycleConfigDefinitionWrapper : Node, IProgramCycleConfigDefinition, ISopiLocatorProvider
{
    private readonly ProgramCycleConfigDefinition programCycleConfigDefinition;
    private readonly System.Lazy<Locator> locator;

    public ProgramCycleConfigDefinitionWrapper(ProgramCycleConfigDefinition programCycleConfigDefinition)
    {
        this.programCycleConfigDefinition = programCycleConfigDefinition;
        // The cast requires the parent to be a RegionInstance when the locator is first built; any
        // other parent type throws InvalidCastException.
        this.locator = new System.Lazy<Locator>(() => new EffectContentNvramLocator() { EffectKey = this.Parent.Key.Value, StateKey = ((RegionInstance)this.Parent).Value });
    }

    public int? ParentKey
    {
        get
        {
            // Mirrors the definition's logic but reads this wrapper's own parent, so the region
            // instance it was attached under decides the key.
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
            return (this.Parent as RegionInstance)?.Value;
        }
    }

    public override string Name
    {
        // Name is not stored; it always follows the wrapped definition, and so does Category.
        get { return this.programCycleConfigDefinition.Name; }
    }

    public override Category Category
    {
        get { return this.programCycleConfigDefinition.Category; }
    }

    public Locator GetLocator()
    {
        return this.locator.Value;
    }
}
