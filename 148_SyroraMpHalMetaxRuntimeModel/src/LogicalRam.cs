/*
 * Builds a RAM view of a memory map for one program slot. The constructor reads control vectors
 * for the General, Boot, Program and Group scopes and resolves which record each scope uses. Those
 * two lists are computed once, in matching order. The variable properties instead query the
 * container on each access.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel
{
    internal class LogicalRam : ILogicalRam
    {
        private readonly IInternalMemoryMapContainer memoryMapContainer;

        /// <summary>
        /// Slot must lie in 0 to 8 inclusive; 9 or -1 throws before any container access.
        /// </summary>
        internal LogicalRam(IInternalMemoryMapContainer memoryMapContainer, int slot)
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

            // General
            var generalControl = memoryMapContainer.Scope[ScopeTypes.General].ControlVector;

            // Boot
            var bootControl = memoryMapContainer.Scope[ScopeTypes.Boot].ControlVector;
            // The boot record is chosen by the general control vector's pointer, not by the boot
            // vector itself.
            var bootRecord = GetRecordName(generalControl);

            // Program
            var programTable = new ProgramTable(this.memoryMapContainer);
            var programCycle = programTable.GetProgramCycle();
            // The program record comes from the program cycle slot; if the table yields no cycle,
            // the record is null.
            var programRecord = programCycle?.GetSlot(slot);
            var programControl = this.memoryMapContainer.Scope[ScopeTypes.Program].ControlVector;

            // Group
            var groupControl = this.memoryMapContainer.Scope[ScopeTypes.Group].ControlVector;
            // The group record is chosen by the program control vector's pointer.
            var groupRecord = GetRecordName(programControl);

            // General is always paired with the literal record "Fixed"; the other three records
            // may be null.
            ScopeSelections = new List<ScopeSelection>
            {
                new() { Scope = ScopeTypes.General,
                              Record = "Fixed"},
                new() { Scope = ScopeTypes.Boot,
                              Record = bootRecord},
                new() { Scope = ScopeTypes.Program,
                              Record = programRecord},
                new() { Scope = ScopeTypes.Group,
                              Record = groupRecord},
            };

            // Kept in the same scope order as ScopeSelections, so equal positions refer to the
            // same scope.
            ControlVectors = new List<IControlVector>
            {
                generalControl,
                bootControl,
                programControl,
                groupControl
            };

        }

        /// <summary>
        /// An unset pointer gives null. Otherwise the pointer's target record key and value form a
        /// region key, and the matching control vector instance definition supplies its scope
        /// record name.
        /// </summary>
        private string GetRecordName(IControlVector controlVector)
        {
            if (!controlVector.PointerValue.HasValue)
            {
                return null;
            }
            var key = new RegionKey { Key = controlVector.PointerTargetRecordKey, Value = controlVector.PointerValue.Value };
            var record =
                memoryMapContainer.DefinitionContainer.Control.SelectControlVectorInstanceDefinition(key);

            return record.ScopeRecord;
        }

        public IEnumerable<ScopeSelection> ScopeSelections { get; }
        
        public IEnumerable<IControlVector> ControlVectors { get; }

        public IEnumerable<IVariable> RegionVariables => memoryMapContainer.GetRegionVariables();

        public IEnumerable<IVariable> MiscellaneousVariables => memoryMapContainer.GetMiscellaneousVariables();

        /// <summary>
        /// Flag test: a definition marked Ram together with other flags still passes; one lacking
        /// Ram is excluded.
        /// </summary>
        public IEnumerable<IVariable> Variables =>
            memoryMapContainer.SelectVariables(
                    memoryMapContainer.DefinitionContainer
                        .Where(vd => (vd.MemoryTypes & MemoryTypes.Ram) == MemoryTypes.Ram)
            );
    }
}
