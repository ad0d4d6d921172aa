namespace Syrora.MpHal.MetaxRuntimeModel;

using System;

/// <summary>
/// Instance-level control node built by ProgramCycleControlDefinition.CreateInstance. It shares the
/// definition's name and category, resolves its key and index through its own parent, and uses an
/// NVRAM locator keyed by the parent's key and instance value.
/// </summary>
internal class ProgramCycleControlDefinitionWrapper : Node, IProgramCycleControlDefinition, ISopiLocatorProvider
{
    private readonly ProgramCycleControlDefinition programCycleControlDefinition;
    private readonly System.Lazy<Locator> locator;

    public ProgramCycleControlDefinitionWrapper(ProgramCycleControlDefinition programCycleControlDefinition)
    {
        this.programCycleControlDefinition = programCycleControlDefinition;
        // StateKey comes from casting Parent to RegionInstance, so building the locator under any
        // other parent throws.
        this.locator = new System.Lazy<Locator>(() => new EffectContentNvramLocator() { EffectKey = this.Parent.Key.Value, StateKey = ((RegionInstance)this.Parent).Value });
    }

    public int? ParentKey
    {
        get
        {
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
            // Null unless the parent is a RegionInstance, in which case it is that instance's
            // value.
            return (this.Parent as RegionInstance)?.Value;
        }
    }

    public override string Name
    {
        // Delegated on each read, so renaming the definition renames every wrapper.
        get { return this.programCycleControlDefinition.Name; }
    }

    public override Category Category
    {
        get { return this.programCycleControlDefinition.Category; }
    }

    public Locator GetLocator()
    {
        return this.locator.Value;
    }
}
