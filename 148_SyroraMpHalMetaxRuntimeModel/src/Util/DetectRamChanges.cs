using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel.Util;

/// <summary>
/// Provides functionality to detect changes between two vector sets, commonly referred to as RAM.
/// </summary>
public class DetectRamChanges : IDetectRamChanges
{
    /// <summary>
    /// The threshold value used to determine when to skip a region.
    /// </summary>
    /// <remarks>
    /// GetRegionNumber return 0xFFFF if no region is running.
    /// </remarks>
    private const int SkipRegion = 0xFFFF;

    /// <summary>
    /// Gets the changes between the original vector set and the new vector set.
    /// </summary>
    /// <param name="manager"> The <see cref="IMemoryMapManager"/> used to create the working containers. </param>
    /// <param name="originalContainer"> The <see cref="IMemoryMapContainer"/> of the original vector set. </param>
    /// <param name="originalSlot"> The RAM slot of the <paramref name="originalContainer"/> used for the original vector set. </param>
    /// <param name="newSlot"> The RAM slot of the new vectors set. </param>
    /// <param name="variables">
    /// Known state modified by a call to the hearing instrument that certainly leads to a change in RAM.
    /// </param>
    /// <returns>
    /// The <see cref="DetectRamChangesResult"/> containing the changed vectors, regions, and variables.
    /// </returns>
    public DetectRamChangesResult GetChanges(
        IMemoryMapManager manager,
        IMemoryMapContainer originalContainer,
        int originalSlot,
        int newSlot,
        params IVariable[] variables)
    {
        ArgumentNullException.ThrowIfNull(manager);
        ArgumentNullException.ThrowIfNull(originalContainer);
        ArgumentNullException.ThrowIfNull(variables);

        // Work on two private copies so the caller's container is never modified; the local copy
        // models the new slot and the cache copy models the original state with changes reapplied.
        IMemoryMapContainer localContainer = manager.CreateMemoryMapContainer();
        localContainer.CopyFrom(originalContainer, false);
        IMemoryMapContainer cacheContainer = manager.CreateMemoryMapContainer();
        cacheContainer.CopyFrom(originalContainer, false);

        // Grouping by the exact flag combination lets ApplyVariables pick groups whose key
        // contains all of a requested set of flags; a variable tagged Content |
        // ProgramCycleControl is applied in every Content pass.
        var groupedVariables = variables
            .GroupBy(v => v.VariableTypes)
            .ToList();

        // The three passes must run in this order: scopes feed the region pass and changed regions
        // feed the content pass, and each pass mutates the shared containers further.
        ICollection<ScopeSelection> changedScopes = CompareVectors(localContainer, cacheContainer, originalSlot, newSlot, groupedVariables);
        ICollection<IControlVectorItem> changedRegions = CompareRegions(localContainer, cacheContainer, newSlot, changedScopes, groupedVariables);
        ICollection<IVariable> changedContent = CompareContent(localContainer, cacheContainer, newSlot, changedRegions, groupedVariables);

        // Access codes are read from the caller's container, not the working copies, using the
        // scope selections found above.
        int maxAccessCode = AnalyzePreActions(
            changedScopes,
            changedRegions,
            changedContent,
            originalContainer);

        return new DetectRamChangesResult
        {
            ChangedScopeSelections = changedScopes,
            ChangedControlItems = changedRegions,
            ChangedContent = changedContent,
            AccessCode = maxAccessCode,
        };
    }

    /// <summary>
    /// Gets the NvRAM variables that are missing.
    /// </summary>
    /// <param name="originalContainer"> The <see cref="IMemoryMapContainer"/> containing the NvRAM variables. </param>
    /// <param name="newSlot"> The RAM slot of the new vectors set. </param>
    /// <remarks>
    /// Depending on the used HI (e.g. birdie) the variables might only be read when required
    /// (see also IComputationData Timing). However, for the RAMView it is good to have all.
    /// </remarks>
    /// <returns>
    /// A collection of <see cref="IVariable"/> representing the missing NvRAM variables for RAM view.
    /// </returns>
    public ICollection<IVariable> GetNvRamVariablesMissingForRamView(IMemoryMapContainer originalContainer, int newSlot)
    {
        // The newSlot argument is not used; the result depends only on the container.
        IEnumerable<IVariable> variables = originalContainer.Where(IsProgramControlNvRamVariable);

        return variables
            .Where(v => !v.HasAllValues())
            .ToList();
    }

    /// <summary>
    /// Gets the program control variables that do not have all their values
    /// when the analysis affects program control.
    /// </summary>
    /// <param name="originalContainer"> The <see cref="IMemoryMapContainer"/> containing the variables. </param>
    /// <param name="actualSlot"> The RAM slot currently in use. </param>
    /// <param name="newSlot"> The RAM slot of the new vectors set. </param>
    /// <param name="variables"> The known state variables. </param>
    /// <returns>
    /// The collection of program control variables that are missing values.
    /// </returns>
    public ICollection<IVariable> GetMissingProgramVariables(IMemoryMapContainer originalContainer, int actualSlot, int newSlot, IVariable[] variables)
    {
        // Program control is affected either by a slot switch or by any known variable that
        // touches program cycle control, configuration or a control pointer.
        var analysisAffectsProgramControl = actualSlot != newSlot || variables.Any(IsProgramControlVariable);

        if (analysisAffectsProgramControl)
        {
            IEnumerable<IVariable> filteredVariables = originalContainer
                .Where(v => IsProgramControlVariable(v) && !v.HasAllValues());
            return filteredVariables.ToList();
        }

        // Returns a new empty list rather than null so callers can enumerate the result directly.
        return new List<IVariable>();
    }

    public ICollection<IControlVectorItem> GetMissingRuntimeProgramConfigControlElementsRam(
        IMemoryMapContainer originalContainer, int actualSlot, int newSlot, IVariable[] variables)
    {
        // Same trigger as GetMissingProgramVariables, so both report together for the same inputs.
        var analysisAffectsProgramControl = actualSlot != newSlot || variables.Any(IsProgramControlVariable);

        if (analysisAffectsProgramControl)
        {
            // Only these four scopes are searched; control items of any other scope type are never
            // reported.
            var controlItems = new[]
            {
                ScopeTypes.General,
                ScopeTypes.Boot,
                ScopeTypes.Program,
                ScopeTypes.Group,
            }.SelectMany(s => originalContainer.Scope[s].ControlVector.ControlItems);
            IEnumerable<IControlVectorItem> filteredControlItems = controlItems.Where(ci =>
                IsRuntimeProgramStateConfigRamVariable(ci.ControlVariable) && !ci.ControlVariable.HasAllValues());
            return filteredControlItems.ToList();
        }

        return new List<IControlVectorItem>();
    }

    private static bool IsRuntimeProgramStateConfigRamVariable(IVariable variable)
    {
        // All four conditions must hold: a runtime control element for program cycle configuration
        // that lives in RAM.
        return variable.VariableTypes.HasFlag(VariableTypes.ControlElement) &&
               variable.VariableTypes.HasFlag(VariableTypes.ProgramCycleConfiguration) &&
               variable.Content == ContentType.Runtime &&
               variable.MemoryTypes.HasFlag(MemoryTypes.Ram);
    }

    private bool IsProgramControlVariable(IVariable variable)
    {
        VariableTypes variableTypes = variable.VariableTypes;
        return variableTypes.HasFlag(VariableTypes.ProgramCycleControl)
               || variableTypes.HasFlag(VariableTypes.ProgramCycleConfiguration)
               || variableTypes.HasFlag(VariableTypes.ControlPointer);
    }

    private static bool IsProgramControlNvRamVariable(IVariable variable)
    {
        var variableTypes = variable.VariableTypes;
        var memoryTypes = variable.MemoryTypes;

        // NvRAM membership is required in addition to one of the same three program control flags
        // used by IsProgramControlVariable.
        var word = memoryTypes.HasFlag(MemoryTypes.NvRam) &&
                   (variableTypes.HasFlag(VariableTypes.ProgramCycleControl)
                    || variableTypes.HasFlag(VariableTypes.ProgramCycleConfiguration)
                    || variableTypes.HasFlag(VariableTypes.ControlPointer));
        return word;
    }

    /// <summary>
    /// Determines whether the specified variable is a RAM variable.
    /// </summary>
    /// <param name="variable">The variable to check.</param>
    /// <returns>True if the variable is a RAM variable; otherwise, false.</returns>
    public bool IsRamVariable(IVariable variable)
    {
        // True whenever the Ram flag is set, regardless of other memory flags.
        return (variable.MemoryTypes & MemoryTypes.Ram) == MemoryTypes.Ram;
    }

    /// <summary>
    /// Analyzes pre-actions required to apply changes based on host access codes.
    /// </summary>
    /// <param name="changedScopeSelections">The scope selections changed due to the known state variables.</param>
    /// <param name="changedControlItems">The control vector items changed due to the known state variables.</param>
    /// <param name="changedVariables">The variables changed due to the known state variables.</param>
    /// <param name="changedContainer">The <see cref="IMemoryMapContainer"/> used for analyzing the changed scope selections.</param>
    /// <returns>A 32-bit integer representing a bitfield of the required host access codes for applying all detected RAM changes.</returns>
    public int AnalyzePreActions(
        ICollection<ScopeSelection> changedScopeSelections,
        ICollection<IControlVectorItem> changedControlItems,
        ICollection<IVariable> changedVariables,
        IMemoryMapContainer changedContainer)
    {
        ArgumentNullException.ThrowIfNull(changedScopeSelections);
        ArgumentNullException.ThrowIfNull(changedControlItems);
        ArgumentNullException.ThrowIfNull(changedVariables);
        ArgumentNullException.ThrowIfNull(changedContainer);

        // Max throws on an empty sequence, so each part is guarded by Any and falls back to 0;
        // with nothing changed the result is 0.
        int scopeMaxAccessCode = changedScopeSelections.Any()
            ? changedScopeSelections
                .Select(s => changedContainer.Scope[s.Scope].ControlVector.AccessCode)
                .Max()
            : 0;

        int controlItemsMaxAccessCode = changedControlItems.Any()
            ? VariableSupplementaryExtensions.AnalyzePreActions(changedControlItems.Select(i => i.ControlVariable))
            : 0;

        int volatileMaxAccessCode = changedVariables.Any()
            ? changedVariables.AnalyzePreActions()
            : 0;

        // The overall access code is the largest of the three parts, for example scopes 2, items 5
        // and content 0 give 5.
        var maxAccessCode = new[] { scopeMaxAccessCode, controlItemsMaxAccessCode, volatileMaxAccessCode }
            .Max();

        return maxAccessCode;
    }

    /// <summary>
    /// Compares the original vectors to the new vectors and detects any changed scopes.
    /// </summary>
    /// <param name="originalContainer"> The <see cref="IMemoryMapContainer" /> of the original vector set. </param>
    /// <param name="localContainer"> The <see cref="IMemoryMapContainer" /> of the new vector set. </param>
    /// <param name="originalSlot"> The RAM slot of the original <paramref name="originalContainer" /> provided. </param>
    /// <param name="newSlot"> The RAM slot of the new <paramref name="localContainer" />. </param>
    /// <param name="variables">
    /// The known <paramref name="variables" />
    /// modified by a call to the hearing instrument that certainly lead to a change in RAM.
    /// </param>
    /// <returns>
    /// An <see cref="ICollection" /> of <see cref="ScopeSelection" />,
    /// representing the changed scopes between the requested vectors.
    /// </returns>
    private static ICollection<ScopeSelection> CompareVectors(
        IMemoryMapContainer originalContainer,
        IMemoryMapContainer localContainer,
        int originalSlot,
        int newSlot,
        List<IGrouping<VariableTypes, IVariable>> variables)
    {
        // Note the argument swap: the first container is the local copy passed as
        // originalContainer here, and its RAM at the original slot is used as the baseline for
        // every comparison below.
        ILogicalRam localRam = originalContainer.Ram(originalSlot);
        // Control pointers are applied first because scope and region selection in the new slot
        // depends on them.
        ApplyVariables(localContainer, variables, VariableTypes.ControlPointer);

        // Scopes are resolved from the top down, Boot, then General regions, then Program and
        // Group, so each level sees the selections made by the level above.
        ApplyRequiredChangesToScope(newSlot, variables, localRam, localContainer, scopeName: ScopeTypes.Boot);
        ApplyRegionsIfChanged(localContainer, localRam, localContainer.Ram(newSlot), scopeName: ScopeTypes.General);
        ApplyVariables(localContainer, variables, VariableTypes.Content);

        ApplyRequiredChangesToScope(newSlot, variables, localRam, localContainer, scopeName: ScopeTypes.Program);
        ApplyRequiredChangesToScope(newSlot, variables, localRam, localContainer, scopeName: ScopeTypes.Group);

        // Finally all known variables are written, whatever their type, so the comparison reflects
        // the complete known state.
        variables.SelectMany(vg => vg.Select(v => v)).CopyTo(localContainer);
        ILogicalRam cacheRam = localContainer.Ram(newSlot);

        // Only scope selections present in the new slot but absent from the baseline are reported;
        // removals are not listed separately.
        return CompareVectors(cacheRam, localRam)
            .ToList().AsReadOnly();
    }

    /// <summary>
    /// Compares the control vector items between the new RAM and the calculated changed RAM to determine differences in regions.
    /// </summary>
    /// <remarks>
    /// Any changed scopes are reapplied in order to retrieve the changed the regions as part of the comparison.
    /// When all is applied, the <paramref name="localContainer" /> is switched
    /// to the requested <paramref name="newSlot" />.
    /// </remarks>
    /// <param name="cacheContainer"> The <see cref="IMemoryMapContainer" /> of the original vector set. </param>
    /// <param name="localContainer"> The <see cref="IMemoryMapContainer" /> of the new vector set. </param>
    /// <param name="newSlot"> The RAM slot of the new <paramref name="localContainer" />. </param>
    /// <param name="changedScopes">
    /// The changed scopes that are applied before determining the changed regions.
    /// </param>
    /// <param name="variables">
    /// The variables to be applied to the cacheContainer before determining changed regions.
    /// </param>
    /// <returns>
    /// A collection of <see cref="IControlVectorItem" /> representing the control items
    /// that have changed between the new and applied RAM.
    /// </returns>
    private static ICollection<IControlVectorItem> CompareRegions(
        IMemoryMapContainer cacheContainer, IMemoryMapContainer localContainer,
        int newSlot,
        IEnumerable<ScopeSelection> changedScopes,
        List<IGrouping<VariableTypes, IVariable>> variables)
    {
        // Reapply the detected scope changes to the cache copy so that region differences caused
        // by the scope switch alone are not reported again.
        foreach (ScopeSelection scopeSelection in changedScopes)
        {
            ApplyScopeChange(cacheContainer, scopeSelection);
        }

        ApplyVariables(cacheContainer, variables, VariableTypes.ControlPointer);

        IControlVector[] newControlVectors = localContainer.Ram(newSlot).ControlVectors.ToArray();
        IControlVector[] appliedControlVectors = cacheContainer.Ram(newSlot).ControlVectors.ToArray();

        var changedControlVectorItemList = new List<IControlVectorItem>();
        // Vectors are paired by index, which assumes both RAMs list their control vectors in the
        // same order and the new RAM has at least as many.
        for (var i = 0; i < appliedControlVectors.Length; i++)
        {
            changedControlVectorItemList.AddRange(CompareVectorElements(newControlVectors[i], appliedControlVectors[i]));
        }

        return changedControlVectorItemList;
    }

    /// <summary>
    /// Compares the variables of the new vectors with the changed variables in the cacheContainer to identify the variables that have changed.
    /// </summary>
    /// <remarks>
    /// Any changed regions are reapplied in order to retrieve the changed variables.
    /// When all is applied, the localContainer is switched to the requested <paramref name="newSlot" /> RAM.
    /// </remarks>
    /// <remarks>
    /// This method compares RAM and MiscellaneousVariables between the new and changed vectors to determine if there are any differences.
    /// </remarks>
    /// <param name="cacheContainer"> The <see cref="IMemoryMapContainer" /> of the original vector set. </param>
    /// <param name="localContainer"> The <see cref="IMemoryMapContainer" /> of the new vector set. </param>
    /// <param name="newSlot"> The RAM slot of the new <paramref name="localContainer" />. </param>
    /// <param name="changedRegions">
    /// The collection of IControlVectorItem representing the changed regions
    /// that are applied before determining the changed variables.
    /// </param>
    /// <param name="variables">
    /// The grouped variables to be applied to the cacheContainer before determining changed variables.
    /// </param>
    /// <returns>
    /// An <see cref="ICollection" /> of <see cref="IVariable" /> representing the variables
    /// that have changed between the new and applied RAM.
    /// </returns>
    private static ICollection<IVariable> CompareContent(
        IMemoryMapContainer cacheContainer,
        IMemoryMapContainer localContainer,
        int newSlot,
        IEnumerable<IControlVectorItem> changedRegions,
        List<IGrouping<VariableTypes, IVariable>> variables)
    {
        // Reapply the changed regions to the cache copy so that only content differences remaining
        // beyond the region switch are reported.
        foreach (IControlVectorItem vectorItem in changedRegions)
        {
            ApplyRegionChange(cacheContainer, vectorItem);
        }

        ApplyVariables(localContainer, variables, VariableTypes.Content);
        ILogicalRam changedRam = localContainer.Ram(newSlot);
        ILogicalRam appliedRam = cacheContainer.Ram(newSlot);

        // Variables without a value are ignored, so a value not yet known is never reported as a
        // change.
        var ramChanges = changedRam.RegionVariables
            .Where(v => v.HasValue())
            .Except(appliedRam.RegionVariables).ToList();

        var miscellaneousChanges = changedRam.MiscellaneousVariables
            .Where(v => v.HasValue())
            .Except(appliedRam.MiscellaneousVariables).ToList();

        // Union also removes duplicates between the region and miscellaneous lists.
        return ramChanges.Union(miscellaneousChanges).ToList();
    }

    private static void ApplyVariables(
        IMemoryMapContainer localContainer,
        List<IGrouping<VariableTypes, IVariable>> grouped,
        VariableTypes variableTypes)
    {
        // A group matches when its key contains every requested flag, not just one of them.
        IEnumerable<IVariable> variables = grouped
            .Where(vg => ((vg.Key & variableTypes) == variableTypes))
            .SelectMany(vg => vg.Select(v => v));
        variables.CopyTo(localContainer);
    }

    private static void ApplyRequiredChangesToScope(int newSlot, List<IGrouping<VariableTypes, IVariable>> variables,
        ILogicalRam originalRam,
        IMemoryMapContainer localContainer, ScopeTypes scopeName)
    {
        ApplyScopeIfChanged(originalRam, localContainer, newSlot, scopeName);
        ApplyVariables(localContainer, variables, VariableTypes.ControlElement);
        ApplyRegionsIfChanged(localContainer, originalRam, localContainer.Ram(newSlot), scopeName);
    }

    /// <summary>
    /// Applies changes to the scope if the specified requested RAM contains changes to the scope compared to the original RAM.
    /// </summary>
    /// <param name="originalRam"> The original RAM containing the original scope selections. </param>
    /// <param name="localContainer"> The memory map container holding the requested scopes. </param>
    /// <param name="newSlot"> The slot index in the memory map container for the new RAM. </param>
    /// <param name="scopeName"> The name of the scope to check for changes. </param>
    /// <remarks> If there are changes to the scope selection, the changes will be applied to the provided memory map container. </remarks>
    private static void ApplyScopeIfChanged(ILogicalRam originalRam, IMemoryMapContainer localContainer, int newSlot,
        ScopeTypes scopeName)
    {
        ILogicalRam scopedRam = localContainer.Ram(newSlot);
        ScopeSelection correctScope = scopedRam.ScopeSelections.FirstOrDefault(s => s.Scope == scopeName);
        ScopeSelection currentScope = originalRam.ScopeSelections.FirstOrDefault(s => s.Scope == scopeName);
        // The scope is only reapplied when the selected record differs between the new slot and
        // the baseline.
        if (correctScope.Record != currentScope.Record)
        {
            ApplyScopeChange(localContainer, correctScope);
        }
    }

    private static void ApplyRegionsIfChanged(IMemoryMapContainer localContainer, ILogicalRam originalRam,
        ILogicalRam changedRam, ScopeTypes scopeName)
    {
        IControlVector correctVector =
            changedRam.ControlVectors.SingleOrDefault(c => scopeName == c.Scope);
        IControlVector currentVector =
            originalRam.ControlVectors.SingleOrDefault(c => scopeName == c.Scope);
        // A scope without a control vector in either RAM has no regions to compare and is skipped.
        if (correctVector is null || currentVector is null)
        {
            return;
        }

        IEnumerable<IControlVectorItem> changedItems = CompareVectorElements(correctVector, currentVector);
        // Only region instances whose control item differs are copied into RAM, not the whole
        // scope.
        changedItems.SelectMany(localContainer.SelectRegionInstanceVariables).CopyToRam();
    }

    private static void ApplyScopeChange(IMemoryMapContainer memoryMapContainer, ScopeSelection scopeSelection)
    {
        ILogicalControlVectorMemoryView scope =
            memoryMapContainer.Scope[scopeSelection.Scope, scopeSelection.Record];

        scope.ControlVector.ControlItems.Select(c => c.ControlVariable).CopyToRam();

        // The pointer variable is copied only when the vector has a pointer and that pointer
        // currently holds a value.
        if (scope.ControlVector.Pointer != null)
        {
            if (scope.ControlVector.PointerValue.HasValue)
            {
                new[] { scope.ControlVector.Pointer.PointerVariable }.CopyToRam();
            }
        }

        // The scope view itself is copied last, after its control items and pointer are in place.
        scope.CopyToRam();
    }

    private static void ApplyRegionChange(IMemoryMapContainer memoryMapContainer, IControlVectorItem vectorItem)
    {
        new[] { vectorItem.ControlVariable }.CopyTo(memoryMapContainer);
        int itemValue = vectorItem.Value;
        // Negative values and SkipRegion mean no region is running, so there are no instance
        // variables to load; the control variable is still written.
        if (itemValue > -1 && itemValue < SkipRegion)
        {
            memoryMapContainer.SelectRegionInstanceVariables(vectorItem).CopyToRam();
        }
    }

    /// <summary>
    /// Compares the scoped selections between two logical RAMs to determine the difference.
    /// </summary>
    /// <param name="changedRam"> The changed logical RAM. </param>
    /// <param name="originalRam"> The original logical RAM. </param>
    /// <returns>
    /// An IEnumerable<ScopeSelection> that represents the difference between the originalContainerSlot
    /// and the scoped selections in the changed logical RAM.
    /// </returns>
    private static IEnumerable<ScopeSelection> CompareVectors(ILogicalRam changedRam, ILogicalRam originalRam)
    {
        // Except uses the equality of ScopeSelection, so a selection counts as changed when it
        // differs in scope or record.
        return changedRam.ScopeSelections.Except(originalRam.ScopeSelections);
    }

    /// <summary>
    /// Compares the vector elements between two control vectors to find the difference.
    /// </summary>
    /// <param name="changedVector"> The control vector to compare with. </param>
    /// <param name="originalVector"> The control vector used as the core. </param>
    /// <returns> An <see cref="IEnumerable{IControlVector}" /> containing the control vectors that are the difference. </returns>
    private static IEnumerable<IControlVectorItem> CompareVectorElements(IControlVector changedVector,
        IControlVector originalVector)
    {
        return changedVector.ControlItems.Except(originalVector.ControlItems);
    }
}
