/*
 * Wraps a program-cycle configuration node as runtime variables. Key and index come from the
 * definition, the numbered slot variables and a default slot are bound to the given storage, and
 * slot values are read back as enum names.
 */
namespace Syrora.MpHal.MetaxRuntimeModel;

using System.Collections.Generic;

internal class ProgramCycle
{
    private IVariable defaultSlotVariable;

    public string Name { get; private set; }

    public int? Key { get; set; }

    public int? Index { get; set; }

    private readonly List<IVariable> slots = new List<IVariable>();

    public ProgramCycle(IProgramCycleConfigDefinition instance, VariableValueStorageCollection storageCollection)
    {
        this.Key = instance.ParentKey;
        this.Index = instance.Value;

        this.SetMembers(instance as Node, storageCollection);
    }

    private void SetMembers(Node instance, VariableValueStorageCollection storageCollection)
    {
        this.Name = instance.Name;
        IVariable slot;

        // Children are probed as slot1, slot2 and so on. Collection stops at the first missing
        // number, so a gap ends it, and list position 0 holds slot1.
        var index = 1;

        do
        {
            slot = null;
            if (instance.TryGetChildNode(new[] { "slot" + index++ }, 0, out var restrictedNode))
            {
                var variableDefinition = restrictedNode as IVariableDefinition;
                if (restrictedNode != null)
                {
                    slot = new Variable(variableDefinition, storageCollection);
                    slots.Add(slot);
                }
            }
        }
        while (slot != null);

        // The defaultSlot child is looked up after the slots and is bound to the same storage
        // collection.
        this.defaultSlotVariable = new Variable(instance.GetChildNode("defaultSlot") as IVariableDefinition, storageCollection);
    }

    public string GetSlot(int slotIndex)
    {
        // slotIndex is zero-based into the collected list, so GetSlot(0) reads slot1. An index
        // past the last slot found throws from the list indexer.
        var slot = this.slots[slotIndex];
        if (!slot.HasValue())
        {
            // Null marks an unset slot, as distinct from an enum name.
            return null;
        }

        return slot.ToEnumValue();
    }

    public string DefaultSlot
    {
        get
        {
            return this.defaultSlotVariable.ToEnumValue();
        }
    }
}
