/*
 * Builds runtime wrappers for every program-cycle configuration and control definition, then
 * answers lookups. The active control is the one whose region key and value appear among given
 * control indexes. Its cycle selector names the cycle, and that name, together with a matching key
 * and index, picks the cycle. Overloads without indexes pick entries whose index is unset.
 */
namespace Syrora.MpHal.MetaxRuntimeModel;

using System.Collections.Generic;
using System.Linq;

internal class ProgramTable
{
    public List<ProgramCycle> Cycles { get; set; }

    public List<ProgramControl> Controls { get; set; }

    public ProgramTable(IInternalMemoryMapContainer memoryMapContainer)
    {
        var programCycleConfigurations = memoryMapContainer.DefinitionContainer.Control.SelectProgramCycleConfigurationDefinitions();
        this.Cycles = programCycleConfigurations.Select(p => new ProgramCycle(p, memoryMapContainer.StorageCollection)).ToList();
        var programCycleControls = memoryMapContainer.DefinitionContainer.Control.SelectProgramCycleControlDefinitions();
        this.Controls = programCycleControls.Select(c => new ProgramControl(c, memoryMapContainer.StorageCollection)).ToList();
    }

    public ProgramControl GetProgramControl()
    {
        // Matches controls with no region value. SingleOrDefault gives null for none and throws if
        // more than one qualifies.
        return this.Controls.SingleOrDefault(c => !c.Value.HasValue);
    }

    public ProgramControl GetProgramControl(IEnumerable<IGenericValueElement> controlIndexes)
    {
        // A control matches when some element has both its key and its value. Example: an element
        // {Key 5, Value 2} picks the control with Key 5 and Value 2; controls without a value
        // never match here.
        return this.Controls.SingleOrDefault(c => c.Value.HasValue && controlIndexes.Any(i => i.Key == c.Key && i.Value == c.Value.Value));
    }

    public ProgramCycle GetProgramCycle()
    {
        // Requires an unindexed control to exist, because its CycleSelector is read directly.
        var cycleName = this.GetProgramControl().CycleSelector;
        return this.Cycles.SingleOrDefault(c => !c.Index.HasValue && cycleName == c.Name);
    }

    public ProgramCycle GetProgramCycle(IEnumerable<IGenericValueElement> controlIndexes)
    {
        // If no control matches, cycleName is null and only a cycle with a null name could match.
        var cycleName = this.GetProgramControl(controlIndexes)?.CycleSelector;
        return this.Cycles.SingleOrDefault(c => c.Index.HasValue && cycleName == c.Name && controlIndexes.Any(i => i.Key == c.Key && i.Value == c.Index.Value));
    }

    public ProgramCycle GetProgramCycle(string cycleName, IEnumerable<IGenericValueElement> controlIndexes)
    {
        // Same matching as the overload above, with the cycle name supplied by the caller instead
        // of a control's selector.
        return this.Cycles.SingleOrDefault(c => c.Index.HasValue && cycleName == c.Name && controlIndexes.Any(i => i.Key == c.Key && i.Value == c.Index.Value));
    }
}

/// <summary>
/// Runtime view of one program-cycle control. It exposes the cycle selector as an enum name or a
/// number, and a lock flag, each backed by a variable bound to the storage collection.
/// </summary>
internal class ProgramControl
{
    private IVariable cycleSelectorVariable;

    private IVariable lockCycleSelectionVariable;

    public int? Key { get; set; }

    public int? Value { get; set; }

    public string CycleSelector
    {
        get
        {
            if (!this.cycleSelectorVariable.HasValue())
            {
                return null;
            }

            return this.cycleSelectorVariable.ToEnumValue();
        }

        set
        {
            this.cycleSelectorVariable.SetEnumValue(value);
        }
    }

    public double? CycleSelectorValue
    {
        get
        {
            // An unset selector reads as 0 rather than null.
            return this.cycleSelectorVariable.HasValue() ? this.cycleSelectorVariable.ToPrimValue() : 0;
        }
    }

    public bool LockCycleSelection
    {
        get
        {
            // Convert.ToBoolean treats any nonzero number as true; the setter writes only 1 or 0.
            return System.Convert.ToBoolean(this.lockCycleSelectionVariable.ToPrimValue());
        }

        set
        {
            this.lockCycleSelectionVariable.SetPrimValue(value ? 1 : 0);
        }
    }

    public ProgramControl(IProgramCycleControlDefinition instance, VariableValueStorageCollection storageCollection)
    {
        this.Key = instance.ParentKey;
        this.Value = instance.Value;

        this.SetVariables(instance as Node, storageCollection);
    }

    private void SetVariables(Node instance, VariableValueStorageCollection storageCollection)
    {
        // Both child nodes are looked up by fixed names at construction.
        this.cycleSelectorVariable = new Variable(instance.GetChildNode("cycleSelector") as IVariableDefinition, storageCollection);
        this.lockCycleSelectionVariable = new Variable(instance.GetChildNode("lockCycleSelection") as IVariableDefinition, storageCollection);
    }
}
