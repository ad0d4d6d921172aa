/*
 * Turns a scope or scope key into a memory view of the matching control vector, and a scope plus
 * scope record, given by name or by keys, into a view of that record's instance. Each indexer asks
 * the container's control definitions for a definition, wraps it together with the container's
 * storage collection in a new ControlVector and returns a new view. Nothing is cached, so every
 * access builds fresh objects.
 */
namespace Syrora.MpHal.MetaxRuntimeModel {
    public class ScopeSelector : IScopeSelector {
        readonly IInternalMemoryMapContainer memoryMapContainer;

        /// <inheritdoc/>
        public ILogicalControlVectorMemoryView this[ScopeTypes scope] {
            get {
                // Scope-level definitions are wrapped in a RAM view.
                var controlVectorDefinition = memoryMapContainer.DefinitionContainer.Control.SelectControlVectorDefinition(scope);
                var controlVector = new ControlVector(controlVectorDefinition, memoryMapContainer.StorageCollection);
                return new ControlVectorRamMemoryView(memoryMapContainer, controlVector);
            }
        }

        /// <inheritdoc/>
        public ILogicalControlVectorMemoryView this[int scopeKey] {
            get {
                var controlVectorDefinition = memoryMapContainer.DefinitionContainer.Control.SelectControlVectorDefinition(scopeKey);
                var controlVector = new ControlVector(controlVectorDefinition, memoryMapContainer.StorageCollection);
                return new ControlVectorRamMemoryView(memoryMapContainer, controlVector);
            }
        }

        /// <inheritdoc/>
        public ILogicalControlVectorMemoryView this[ScopeTypes scope, string scopeRecord] {
            get {
                // Scope record instances are wrapped in an NV RAM view rather than a RAM view.
                var controlVectorDefinition = memoryMapContainer.DefinitionContainer.Control.SelectControlVectorInstanceDefinition(scope, scopeRecord);
                var controlVector = new ControlVector(controlVectorDefinition, memoryMapContainer.StorageCollection);
                return new ControlVectorNvRamMemoryView(memoryMapContainer, controlVector);
            }
        }

        /// <inheritdoc/>
        public ILogicalControlVectorMemoryView this[int scopeKey, int scopeRecordKey] {
            get {
                var controlVectorDefinition = memoryMapContainer.DefinitionContainer.Control.SelectControlVectorInstanceDefinition(scopeKey, scopeRecordKey);
                var controlVector = new ControlVector(controlVectorDefinition, memoryMapContainer.StorageCollection);
                return new ControlVectorNvRamMemoryView(memoryMapContainer, controlVector);
            }
        }

        /// <summary>
        /// Internal construction keeps creation inside this assembly; the container given here
        /// serves every indexer call.
        /// </summary>
        internal ScopeSelector(IInternalMemoryMapContainer memoryMapContainer) {
            this.memoryMapContainer = memoryMapContainer;
        }
    }
}
