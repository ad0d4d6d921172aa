/*
 * Declares checks of a memory map container against another slot: whether a variable is RAM, which
 * NvRAM variables, program variables and runtime control items are missing for the new slot, the
 * full set of changes gathered through a manager, and an integer analysis of pre-actions over
 * changed scopes, control items, variables and container.
 */
using System.Collections.Generic;


namespace Syrora.MpHal.MetaxRuntimeModel.Util
{
    public interface IDetectRamChanges
	{
        bool IsRamVariable(IVariable variable);
		ICollection<IVariable> GetNvRamVariablesMissingForRamView(IMemoryMapContainer originalContainer, int newSlot);
		ICollection<IVariable> GetMissingProgramVariables(IMemoryMapContainer originalContainer, int actualSlot, int newSlot, IVariable[] variables);
        ICollection<IControlVectorItem> GetMissingRuntimeProgramConfigControlElementsRam(IMemoryMapContainer originalContainer, int actualSlot, int newSlot, IVariable[] variables);
        DetectRamChangesResult GetChanges(IMemoryMapManager manager,
            IMemoryMapContainer originalContainer, int originalSlot, int newSlot, params IVariable[] variables);
        int AnalyzePreActions(ICollection<ScopeSelection> changedScopeSelections, ICollection<IControlVectorItem> changedControlItems,
            ICollection<IVariable> changedVariables, IMemoryMapContainer changedContainer);
    }
}
