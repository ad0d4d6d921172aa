using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using Syrora.MpHal.MetaxRuntimeModel.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.Ninjago.Logical
{
    /// <summary>
    /// Represents a per connection cache of the instrument memory state.
    /// </summary>
    internal class ChipCache : IChipCache
    {
        /// <summary>
        /// Holds the container with the memory image of the instrument.
        /// </summary>
        private IMemoryMapContainer cacheContainer;

        /// <summary>
        /// Holds a value indication whether ram caching is enabled.
        /// </summary>
        private bool isRamCachingEnabled;

        /// <summary>
        /// Holds a value indication whether nv ram run time caching is enabled.
        /// </summary>
        private bool isNvRamRuntimeCachingEnabled;

        /// <summary>
        /// Represents the logger.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// RAM caching only takes effect while runtime NVRAM caching is also on; either flag alone
        /// never keeps RAM values.
        /// </summary>
        public bool IsRamAndNvRamRuntimeCachingEnabled()
        {
            return this.isRamCachingEnabled && this.isNvRamRuntimeCachingEnabled;
        }

        public bool IsNvRamRuntimeCachingEnabled()
        {
            return this.isNvRamRuntimeCachingEnabled;
        }

        /// <summary>
        /// RAM is cleared only when caching was effectively on; turning it off while NVRAM runtime
        /// caching is already off leaves nothing cached to clear.
        /// </summary>
        public void ToggleRamCaching(bool enable)
        {
            if (!enable && this.IsRamAndNvRamRuntimeCachingEnabled())
            {
                this.ClearRam();
            }

            this.isRamCachingEnabled = enable;
        }

        /// <summary>
        /// Both checks run before the flag changes, so they still see the old state; RAM is cleared
        /// first because it depends on both flags.
        /// </summary>
        public void ToggleNvRamRuntimeCaching(bool enable)
        {
            if (!enable)
            {
                if (this.IsRamAndNvRamRuntimeCachingEnabled())
                {
                    this.ClearRam();
                }

                if (this.IsNvRamRuntimeCachingEnabled())
                {
                    this.ClearRuntimeNvRam();
                }
            }

            this.isNvRamRuntimeCachingEnabled = enable;
        }

        /// <summary>
        /// Called after every merge or replacement so values for a disabled caching kind never
        /// remain in the cache.
        /// </summary>
        private void ClearDisabledVariables()
        {
            if (!this.IsRamAndNvRamRuntimeCachingEnabled())
            {
                this.ClearRam();
            }

            if (!this.IsNvRamRuntimeCachingEnabled())
            {
                this.ClearRuntimeNvRam();
            }
        }

        public ChipCache(IMemoryMapContainer cacheContainer)
        {
            this.cacheContainer = cacheContainer ?? throw new ArgumentNullException(nameof(cacheContainer));
            this.logger = LoggerProvider.Instance?.GetLogger(this.GetType().FullName);
        }

        /// <summary>
        /// The new container is not null-checked, unlike in the constructor and the other Apply and
        /// Retrieve methods.
        /// </summary>
        public void ReplaceCache(IMemoryMapContainer newCacheContainer)
        {
            this.cacheContainer = newCacheContainer;
            this.ClearDisabledVariables();
        }

        /// <summary>
        /// Reset all memory in this cache.
        /// </summary>
        public void Clear(params IVariable[] variables)
        {
            ArgumentNullException.ThrowIfNull(variables, nameof(variables));

            variables.ClearFrom(this.cacheContainer);
        }

        public void Apply(params IVariable[] variables)
        {
            ArgumentNullException.ThrowIfNull(variables, nameof(variables));

            variables.MergeTo(this.cacheContainer);
            this.ClearDisabledVariables();
        }

        public void Apply(IMemoryMapContainer container)
        {
            ArgumentNullException.ThrowIfNull(container, nameof(container));

            container.MergeTo(this.cacheContainer);
            this.ClearDisabledVariables();
        }

        public void Retrieve(IEnumerable<IVariable> variables)
        {
            ArgumentNullException.ThrowIfNull(variables, nameof(variables));

            variables.CopyFrom(this.cacheContainer);
        }

        /// <summary>
        /// The threshold is passed through unchanged, with a default of zero.
        /// </summary>
        public IVariable[] ClearMatchingVariableValues(IEnumerable<IVariable> variables, int threshold = 0)
        {
            return variables.ClearMatchingVariableValues(this.cacheContainer, threshold);
        }

        /// <summary>
        /// Apply the whole memory view to the given container.
        /// </summary>
        public void Retrieve(IMemoryMapContainer container)
        {
            ArgumentNullException.ThrowIfNull(container, nameof(container));

            this.cacheContainer.CopyTo(container, false);
        }

        /// <summary>
        /// Apply raw memory to the logical memory.
        /// </summary>
        internal void UpdateRaw(PhysicalMemoryCollection physicalMemory)
        {
            this.cacheContainer.TransferPhysicalToLogical(physicalMemory);
            this.ClearDisabledVariables();
        }

        /// <summary>
        /// 1. Runtime variables in all scopes will be cleared.
        /// 2. RAM Control-Items that appear in activationInfos will still be kept in the cache and they will receive their new value.
        /// 3. RAM Control-Vector Pointers that appear in activationInfos will receive their new value.
        /// </summary>
        /// <param name="controlVectorActivations">All active control vector items and pointer values are cleared.</param>
        internal void UpdateAfterActivateControlVectors(IEnumerable<ControlVectorActivationInfo> controlVectorActivations)
        {
            // With caching off, RAM holds nothing to refresh, so activation results are ignored.
            if (!this.IsRamAndNvRamRuntimeCachingEnabled())
            {
                return;
            }

            foreach (var activationInfo in controlVectorActivations)
            {
                this.CopyControlVectorToRam(activationInfo);

                if (activationInfo.Key.HasValue)
                {
                    // A key that matches the runtime control vector updates the session pointer,
                    // and one that matches the identification vector updates the record pointer; a
                    // key matching neither changes no pointer.
                    if (activationInfo.Key == this.cacheContainer.Scope[ScopeTypes.Runtime].ControlVector.Key)
                    {
                        this.cacheContainer.Scope[ScopeTypes.Session].ControlVector.Pointer.Value = activationInfo.Value;
                    }
                    else if (activationInfo.Key == this.cacheContainer.Scope[ScopeTypes.Identification].ControlVector.Key)
                    {
                        this.cacheContainer.Scope[ScopeTypes.Record].ControlVector.Pointer.Value = activationInfo.Value;
                    }
                }
                else if (activationInfo.PointerAddress != 65535)
                {
                    this.UpdatePointer(activationInfo, ScopeTypes.Session);
                    this.UpdatePointer(activationInfo, ScopeTypes.Record);
                }
            }
        }

        /// <summary>
        /// 1. All Ram region instance variables will be cleared.
        /// 2. Ram Control-Items that are considered per region instance will receive their new value.
        /// </summary>
        /// <param name="regionActivations">Instance variables in RAM and control vector items which are per instance are cleared.</param>
        internal void UpdateAfterActivateRegions(IEnumerable<RegionActivationInfo> regionActivations)
        {
            // With caching off, RAM holds nothing to refresh, so activation results are ignored.
            if (!this.IsRamAndNvRamRuntimeCachingEnabled())
            {
                return;
            }

            foreach (var activationInfo in regionActivations)
            {
                this.cacheContainer.SelectRegionInstanceVariables(activationInfo).CopyToRam();

                // Which instance the pointer points to is set by an Integrator EEprom setting, so we need to look at both scopes.
                foreach (var scopeType in new[] { ScopeTypes.Session, ScopeTypes.Runtime, ScopeTypes.Record, ScopeTypes.Identification })
                {
                    // SingleOrDefault throws if a scope holds more than one control item with the
                    // same path; the break stops at the first scope that matches, so only one item
                    // gets the value.
                    var controlItem = this.cacheContainer.Scope[scopeType].ControlVector.ControlItems.SingleOrDefault(i =>
                        i.ControlVariable.Path == activationInfo.Path);
                    if (controlItem != null)
                    {
                        controlItem.Value = activationInfo.Value;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Update the cached RAM of the scopes with the values in cacheContainer,
        /// depending on the update/controlled boot program number.
        /// </summary>
        public void UpdateAfterEnterControlledState(int bootFileIndex)
        {
            //First **point** to the session scope
            this.ToggleNvRamRuntimeCaching(true);
            // Runtime NVRAM caching is switched on first so the boot index written here stays
            // cached and the mode below can be read from the pointer.
            var destination = this.cacheContainer.Scope[ScopeTypes.Session].ControlVector.Pointer.PointerVariable;
            destination.SetPrimValue(bootFileIndex);
            var controlledBootMode = destination.ToEnumValue();

            // then **read** into the session and runtime cache (as the active masks use session control vectors).
            if (controlledBootMode == "Connected" || controlledBootMode == "Utility")
            {
                this.ToggleRamCaching(true);
                try
                {
                    // Pointer address goes from session to session, record to record.
                    this.cacheContainer.RamView(slot: 0, bootScope: controlledBootMode).ToRam(); 
                }
                catch (Exception)
                {
                    // A failed refresh would leave partly updated RAM, so all RAM is cleared and
                    // the next access must read it again.
                    this.ClearRam();
                    this.logger?.Info("Unable to update ram from cache - cleared to prevent further issues.");
                }
            }
            else
            {
                this.ToggleRamCaching(false);
            }
        }

        public void UpdateAfterExitControlledState()
        {
            // Exit controlled state is always read from physical as NV pointer can be changed by INTEGRATOR EEPROM (PTU script with reset) or possible instrument software.
            // Read from ptu3 is also most flexible (also usable by INTEGRATOR EEPROM as controlled boot runs post NVMirror (UMC))
            try
            {
                // Only RAM caching is turned off; runtime NVRAM caching stays as it was.
                this.ToggleRamCaching(false);
            }
            catch (InvalidOperationException)
            {
                this.logger?.Info("Unable to update ram from cache - cleared to prevent further issues.");
            }
        }

        /// <summary>
        /// 1. RAM in ID and RT will be cleared. All runtime variables and RAM Control-Item variables are cleared.
        /// 2. The session and record will contain the RAM values from the view.
        /// </summary>
        /// <param name="program">This will determine the session and record.</param>
        internal void UpdateAfterProgramChange(int program)
        {
            // Nothing is refreshed unless both RAM and runtime NVRAM caching are on.
            if (!this.IsRamAndNvRamRuntimeCachingEnabled())
            {
                return;
            }

            // When the instrument restarts the session and record cleared
            // because their content depends on program and whether it is 16-bit or 9-bit
            var scopeSelectionRecords = this.cacheContainer.RamView(program).ScopeSelections.ToList();
            // Only the record and identification scopes are rebuilt here from the view for the new
            // program.
            this.CopyScopeRecordToRam(scopeSelectionRecords, ScopeTypes.Record);
            this.CopyScopeRecordToRam(scopeSelectionRecords, ScopeTypes.Identification);
        }

        /// <summary>
        /// 1. RAM in all scopes will be cleared.
        /// </summary>
        internal void UpdateAfterReset(ResetType resetType)
        {
            // Each listed reset turns off both caching kinds, and RAM is cleared before runtime
            // NVRAM; an unlisted reset type throws and leaves the cache as it was.
            switch (resetType)
            {
                case ResetType.FullBuck:
                case ResetType.Buck:
                case ResetType.Connect:
                case ResetType.Boost:
                case ResetType.Pore:
                case ResetType.Startup:
                case ResetType.Run:
                    this.ToggleRamCaching(enable: false);
                    this.ToggleNvRamRuntimeCaching(enable: false);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(resetType));
            }
        }

        /// <summary>
        /// Copies a control item, whether pointer / control item or fixed index to ram.
        /// Precondition: Variables in the cache must have been verified by CheckVariables(isInstrument, isConnected)
        /// Otherwise a NullReferenceException is thrown
        /// </summary>
        private void CopyControlVectorToRam(IGenericValueElement item)
        {
            // The IEnumerable<IVariable> is already set up with proper memory type.
            // This call ensures the selection indexes are written, with instance variables being skipped
            var controlItemVariables = this.cacheContainer.SelectControlVectorInstanceVariables(item);
            controlItemVariables.CopyToRam();

            // In case the item is a CV-pointer, also the selection record might be pointed to by that pointer.
            var selectedRecord = controlItemVariables.Where(controlItem => controlItem.HasValue()).Select(controlItem => this.cacheContainer.SelectRegionInstanceVariables(
                controlItem.ExtractControlKeyValueElement()));
            foreach (var selectedRecordVariable in selectedRecord)
            {
                selectedRecordVariable.CopyToRam();
            }
        }

        private void UpdatePointer(ControlVectorActivationInfo activationInfo, ScopeTypes scope)
        {
            var controlVectorPointer = this.cacheContainer.Scope[scope].ControlVector.Pointer;
            // The pointer changes only when its address matches the activation, so a call for a
            // non-matching scope does nothing.
            if (controlVectorPointer.PointerVariableAddress == activationInfo.PointerAddress)
            {
                controlVectorPointer.PointerVariable.SetPrimValue(activationInfo.Value);
            }
        }

        /// <summary>
        /// Precondition: VariablesCorrelated() in cacheContainer is true.
        /// </summary>
        private void CopyScopeRecordToRam(IEnumerable<ScopeSelection> scopeSelections, ScopeTypes scope)
        {
            var scopeLogicalView = this.cacheContainer.Scope[scope];

            // Clear RAM variables and explicit instance variables
            foreach (var variable in scopeLogicalView)
            {
                // Everything is cleared before the selected record is applied, so values from the
                // previous program never survive.
                variable.Clear();
            }

            // Clear control vector in case an INTEGRATOR EEPROM defined selection has been located here
            foreach (var controlItem in scopeLogicalView.ControlVector.ControlItems)
            {
                controlItem.ControlVariable.Clear();
            }

            // Clear control vector pointer in case an INTEGRATOR EEPROM defined selection has been located here
            if (scopeLogicalView.ControlVector.Pointer != null)
            {
                scopeLogicalView.ControlVector.Pointer.PointerVariable.Clear();
            }

            // Apply cached control vector
            var scopeSelection = scopeSelections.Single(s => s.Scope == scope);
            this.cacheContainer.Scope[scopeSelection.Scope, scopeSelection.Record].CopyToRam();
        }

        /// <summary>
        /// Clears all ram memory variables occurrences with a zero-value.
        /// </summary>
        private void ClearRam()
        {
            var change = new DetectRamChanges();

            foreach (var ram in this.cacheContainer.Where(change.IsRamVariable))
            {
                ram.Clear();
            }
        }

        /// <summary>
        /// Clears all NVRAM variable occurrences with a zero-value, whose runtime attribute is set.
        /// </summary>
        private void ClearRuntimeNvRam()
        {
            // Only NVRAM variables marked as runtime are cleared; other NVRAM values stay in the
            // cache.
            foreach (var nvramRuntime in this.cacheContainer.Where(v => ((v.MemoryTypes & MemoryTypes.NvRam) == MemoryTypes.NvRam) && v.IsRuntime()))
            {
                nvramRuntime.Clear();
            }
        }
    }
}
