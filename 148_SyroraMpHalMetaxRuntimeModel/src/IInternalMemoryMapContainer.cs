namespace Syrora.MpHal.MetaxRuntimeModel
{
    using System.Collections.Generic;

    /// <summary>
    /// Base of memory map container interface. Exposes the regions and control vectors, allows for selecting variables
    /// by path and for applying ram and settings modifications.
    /// </summary>
    internal interface IInternalMemoryMapContainer : IMemoryMapContainer
    {
        /// <summary>
        /// The control items narrow the lookup to one control vector instance, so the same path can
        /// resolve to different variables.
        /// </summary>
        IInternalVariable SelectVariable(string path, IEnumerable<IGenericValueElement> controlItems);

        /// <summary>
        /// This is the non-throwing form of SelectVariable; variable is meaningful only when it
        /// returns true.
        /// </summary>
        bool TrySelectVariable(string path, IEnumerable<IGenericValueElement> controlItems, out IInternalVariable variable);

        IEnumerable<IVariable> GetItems(IEnumerable<IGenericValueElement> controlItems);

        IEnumerable<IVariable> GetItems(ScopeTypes scope);

        IEnumerable<IVariable> SelectVariables(IEnumerable<IVariableDefinition> variableDefinitions);

        IEnumerable<IVariable> GetRegionVariables();

        IEnumerable<IVariable> GetMiscellaneousVariables();

        /// <summary>
        /// These expose the shared definitions and value storage that variables of this container
        /// are built on.
        /// </summary>
        MemoryMapDefinitionContainer DefinitionContainer { get; }

        VariableValueStorageCollection StorageCollection { get; }
    }
}
