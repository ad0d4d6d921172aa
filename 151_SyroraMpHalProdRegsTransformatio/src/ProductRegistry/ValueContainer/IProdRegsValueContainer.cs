/*
 * A value lookup filled by adding a general scope and program scopes, each program scope keyed by
 * a ProgramKey.
 */
namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer
{
    internal interface IProdRegsValueContainer : IValueLookup
    {
        void AddGeneralScope(IEditableParameterScope scope);
        void AddProgramScope(ProgramKey programKey, IEditableParameterScope scope);
    }
}
