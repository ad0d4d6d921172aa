/*
 * Supplies configuration and ProdRegs inputs to a plan, and reports whether a source program slot
 * has an input.
 */
using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.InputProvider
{
    internal interface IInputProvider
    {
        ConfigurationInputProvider ConfigurationInputProvider { get; }
        ProdRegsInputProvider ProdRegsInputProvider { get; }
        bool HasInputSource(ProgramSlotInfo sourceProgramInfo);
    }
}
