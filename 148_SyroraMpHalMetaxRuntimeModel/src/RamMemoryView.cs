/*
 * Resolves a chain of four control vectors that decides which memory regions one program slot
 * uses: general "Fixed", boot record, program record and program group record. From that chain it
 * serves variable lookup, enumeration and copying to RAM. Each step reads a pointer or a cycle
 * slot from the previous scope to name the next record. Construction and ToRam both run inside a
 * BootScopeHandler, optionally switched to the given boot scope.
 */
namespace Syrora.MpHal.MetaxRuntimeModel;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.MetaxRuntimeModel.Util;

internal class RamMemoryView : IRamMemoryView, ILogicalMemoryView, IEnumerable<IVariable>
{
    private readonly IInternalMemoryMapContainer memoryMapContainer;
    private readonly int slot;
    private readonly string bootScope;
    private readonly List<IControlVector> controlVectors = new List<IControlVector>();

    /// <summary>
    /// slot must be 0 to 8 and selects a cycle slot. Slot 0 reads slot1, and a cycle with fewer
    /// slots throws when the slot is read.
    /// </summary>
    internal RamMemoryView(IInternalMemoryMapContainer memoryMapContainer, int slot = 0, string bootScope = null)
    {
        if (slot < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(slot), "Slot should be larger than or equals to 0.");
        }

        if (slot > 8)
        {
            throw new ArgumentOutOfRangeException(nameof(slot), "Slot should be less than 9.");
        }

        this.memoryMapContainer = memoryMapContainer;
        this.slot = slot;
        this.bootScope = bootScope;

        // A blank bootScope leaves the handler's scope as it is. The handler is disposed once
        // resolution ends, whether it succeeds or throws.
        using (var bootScopeHandler = new BootScopeHandler(memoryMapContainer, true))
        {
            if (!string.IsNullOrWhiteSpace(bootScope))
            {
                bootScopeHandler.SetBootScope(bootScope);
            }

            var controlVector0 = memoryMapContainer.Scope[ScopeTypes.General, "Fixed"].ControlVector;

            // The pointer must have a value, because its enum name is the boot record opened next.
            if (!controlVector0.PointerValue.HasValue)
            {
                throw new InvalidOperationException("Missing boot scope selection");
            }

            var bootRecordName = controlVector0.Pointer.PointerVariable.ToEnumValue();

            var controlVector1 = memoryMapContainer.Scope[ScopeTypes.Boot, bootRecordName].ControlVector;

            // Items of the fixed and boot vectors together form the region indexes used to choose
            // the program control and cycle.
            var regionIndexes = controlVector0.Concat(controlVector1).ToList();

            var programTable = new ProgramTable(this.memoryMapContainer);

            // Picks the cycle named by the matching control's selector whose key and index also
            // appear in these indexes.
            var programCycle = programTable.GetProgramCycle(regionIndexes);

            if (programCycle == null)
            {
                throw new InvalidOperationException("No program cycle selector set for cycle selection");
            }

            // The slot's enum name is the program record opened in the program scope.
            var programRecordName = programCycle.GetSlot(slot);

            this.CycleName = programCycle.Name;
            // Uses the same region indexes, so it reads the control that selected the cycle above.
            this.CycleSelectorValue = programTable.GetProgramControl(regionIndexes).CycleSelectorValue;

            var controlVector2 = memoryMapContainer.Scope[ScopeTypes.Program, programRecordName].ControlVector;

            if (!controlVector2.PointerValue.HasValue)
            {
                throw new InvalidOperationException("Missing program group scope selection for program record: " + programRecordName);
            }

            // The program record's pointer names the group record, the last link of the chain.
            var programGroupRecordName = controlVector2.Pointer.PointerVariable.ToEnumValue();

            var controlVector3 = memoryMapContainer.Scope[ScopeTypes.Group, programGroupRecordName].ControlVector;

            // The order fixed, boot, program, group is the order that ScopeSelections, ToRam,
            // lookup and enumeration walk.
            this.controlVectors.Add(controlVector0);
            this.controlVectors.Add(controlVector1);
            this.controlVectors.Add(controlVector2);
            this.controlVectors.Add(controlVector3);
        }
    }

    public IEnumerable<ScopeSelection> ScopeSelections
    {
        get
        {
            // ToArray snapshots one scope-and-record pair per vector, in chain order.
            return this.controlVectors.Select(v => new ScopeSelection() { Scope = v.Scope, Record = v.Record }).ToArray();
        }
    }

    public string CycleName { get; }

    public double? CycleSelectorValue { get; }

    public IEnumerable<IVariable> ToRam()
    {
        var copiedVariables = new List<IVariable>();

        // Copies each vector in chain order under the same boot scope used at construction, and
        // gathers the variables each copy reports.
        using (var bootScopeHandler = new BootScopeHandler(memoryMapContainer, true))
        {
            if (!string.IsNullOrWhiteSpace(bootScope))
            {
                bootScopeHandler.SetBootScope(bootScope);
            }

            foreach (var controlVector in this.controlVectors)
            {
                var dependencyVariables = controlVector.CopyControlVectorToRam(this.memoryMapContainer);
                copiedVariables.AddRange(dependencyVariables);
            }
        }

        return copiedVariables;
    }

    public IEnumerable<IVariable> ToRam(IMemoryMapContainer destination)
    {
        ArgumentNullException.ThrowIfNull(destination, nameof(destination));

        // The view needs the internal container, so only the concrete MemoryMapContainer type is
        // accepted.
        if (destination is not MemoryMapContainer memoryMapContainer)
        {
            throw new ArgumentException("Wrong type", nameof(destination));
        }

        // A fresh view is resolved against the destination with the same slot and boot scope, so
        // the selection follows the destination's own values.
        var memoryView = new RamMemoryView(memoryMapContainer, slot, bootScope);
        return memoryView.ToRam();
    }

    public IVariable SelectVariable(string path)
    {
        // The items of all four vectors are flattened and passed as the selection context for the
        // path.
        return this.memoryMapContainer.SelectVariable(path, this.controlVectors.SelectMany(v => v).ToArray());
    }

    public bool TrySelectVariable(string path, out IVariable variable)
    {
        // Like SelectVariable, this lookup resolves through the control vectors of this view.
        if (this.memoryMapContainer.TrySelectVariable(path, this.controlVectors.SelectMany(v => v).ToArray(), out var internalVariable))
        {
            variable = internalVariable;
            return true;
        }

        variable = null;
        return false;
    }

    public IEnumerator<IVariable> GetEnumerator()
    {
        // Items are collected as they are yielded, so a consumer that stops early never reaches
        // the region variables.
        var regionIndexes = new List<IGenericValueElement>();

        foreach (var controlVector in this.controlVectors)
        {
            // Items with no value, or with the enum name "NA", are skipped and select no region.
            foreach (var item in controlVector.ControlItems.Where(i => i.ControlVariable.HasValue() && i.ControlVariable.ToEnumValue() != "NA"))
            {
                regionIndexes.Add(item);
                yield return item.ControlVariable;
            }

            if (controlVector.Pointer != null)
            {
                yield return controlVector.Pointer.PointerVariable;
            }
        }

        // Runs after every vector is walked, using the collected items to fetch the region
        // variables.
        var variables = this.memoryMapContainer.GetItems(regionIndexes);
        foreach (var variable in variables)
        {
            yield return variable;
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }
}
