/*
 * A parameter scope that also reports its program slot and template.
 */
namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry
{
    internal interface IProgramParameterScope : IParameterScope
    {
        string ProgramSlot { get; }
        string ProgramTemplate { get; }
    }
}
