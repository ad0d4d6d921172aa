/*
 * Bundles the ProdRegs and configuration providers that resolver delegates read from. A slot info
 * without a ProdRegs slot counts as having input, and ProdRegs is not consulted.
 */
namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.InputProvider
{
    using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan;

    internal class InputProvider : IInputProvider
    {
        public ProdRegsInputProvider ProdRegsInputProvider { get; set; }

        public ConfigurationInputProvider ConfigurationInputProvider { get; set; }

        public bool HasInputSource(ProgramSlotInfo sourceProgramInfo)
        {
            return sourceProgramInfo.ProdRegsProgramSlot == null
                   || this.ProdRegsInputProvider.HasInputSource(sourceProgramInfo);
        }
    }
}
