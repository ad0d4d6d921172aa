/*
 * Creates an editable scope and read-only views over an editable scope; the ProgramKey overload
 * yields a program scope that also reports slot and template.
 */
using Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry
{
    internal interface IParameterScopeFactory
    {
        IEditableParameterScope CreateEditableScope();
        IParameterScope CreateReadonlyScope(IEditableParameterScope scope);
        IProgramParameterScope CreateReadonlyScope(ProgramKey key, IEditableParameterScope scope);
    }
}
