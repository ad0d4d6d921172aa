using Syrora.MpHal.ProdRegsTransformationEngine.Definition;
using Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry
{
    /// <inheritdoc />
    internal class ParameterScopeFactory : IParameterScopeFactory
    {
        /// <inheritdoc />
        public IEditableParameterScope CreateEditableScope() => new EditableParameterScope();

        /// <inheritdoc />
        public IParameterScope CreateReadonlyScope(IEditableParameterScope scope) => new GeneralParameterScope(scope);

        /// <inheritdoc />
        public IProgramParameterScope CreateReadonlyScope(ProgramKey key, IEditableParameterScope scope) => new ProgramParameterScope(key.ProgramSlot, key.ProgramTemplate, scope);
    }
}
