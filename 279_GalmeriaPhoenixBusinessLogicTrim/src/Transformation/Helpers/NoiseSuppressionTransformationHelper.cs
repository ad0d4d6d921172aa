/*
 * Works out which instrument sides a noise-suppression change may apply to, and gathers accessible
 * prod regs of a requested type from those sides only. A side is allowed only when its program in
 * the trimmer's program slot is not a shadow program.
 */
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers
{
    internal static class NoiseSuppressionTransformationHelper
    {
        public static bool HasOneInstrument(TrimmerTransformationArguments arguments)
        {
            // True only when exactly one of left and right is selected, and false for none or
            // both.
            return new[] { StrictSide.Left, StrictSide.Right }.Count(side => arguments.InstrumentSelectionData.HasSide(side)) == 1;
        }

        public static IEnumerable<StrictSide> AllowedSides(TrimmerTransformationArguments arguments)
        {
            // Without a program slot no program can be checked, so no side is allowed.
            if (arguments.TrimmerDefinition.ProgramSlot is null)
            {
                yield break;
            }

            foreach (var side in arguments.InstrumentSelectionData.StrictSides())
            {
                var programId = ProdRegsUtil.ProgramSlotToProgramId(arguments.TrimmerDefinition.ProgramSlot.Value);
                if (!IsShadowProgram(arguments.InstrumentSelectionData.Value(side).Programs[programId].ProgramTemplate))
                {
                    yield return side;
                }
            }
        }

        public static List<TProdReg> GetValidAccessibleProdRegs<TProdReg>(TrimmerTransformationArguments arguments)
            where TProdReg : ProdRegsValue
        {
            // Collects prod regs from every allowed side, then keeps only those of type TProdReg.
            return AllowedSides(arguments).SelectMany(side => ProdRegsUtil.GetProdRegs<ProdRegsValue>(arguments.AccessibleProdRegs, side: side)).OfType<TProdReg>().ToList();
        }

        private static bool IsShadowProgram(string programTemplate)
        {
            // The match is a case-sensitive substring test anywhere in the template name.
            return programTemplate.Contains("ShadowCalculated") || programTemplate.Contains("ShadowInherit");
        }
    }
}
