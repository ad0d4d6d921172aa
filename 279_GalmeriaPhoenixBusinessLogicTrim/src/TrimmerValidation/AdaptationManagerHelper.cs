/*
 * Shared helpers for the adaptation manager validations: a tolerant comparison of doubles, a
 * strict mapping from stored mode text to Mode, and a per-side lookup that reads the Mode setting
 * and maps it in one step.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    using Galmeria.Phoenix;
    using Galmeria.Phoenix.BusinessLogic;
    using System.Collections.Generic;
    internal static class AdaptationManagerHelper
    {
        /// <summary>
        /// One shared comparer, built with the argument 3, backs every DoubleEquals call.
        /// </summary>
        private static readonly DoubleComparer DoubleComparer = new DoubleComparer(3);
        public static bool DoubleEquals(double value1, double value2)
        {
            return DoubleComparer.Equals(value1, value2);
        }
        internal static Mode ConvertToMode(string mode)
        {
            Mode computedMode;

            // Matching is exact and case-sensitive, so "auto" or a null string falls to the
            // default branch and throws instead of returning a mode.
            switch (mode)
            {
                case "Manual":
                    computedMode = Mode.Manual;
                    break;
                case "Auto":
                    computedMode = Mode.Auto;
                    break;
                case "Pause":
                    computedMode = Mode.Pause;
                    break;
                default:
                    throw new System.ArgumentException("Invalid mode", nameof(mode));
            }

            return computedMode;
        }

        /// <summary>
        /// Reads the "Mode" string from the "AdaptationManagerGlobal" group for the side; unknown
        /// text throws through ConvertToMode.
        /// </summary>
        internal static Mode GetAdaptationMode(StrictSide side, List<ProdRegsValue> prodRegsValues) => ConvertToMode(ProdRegsUtil.GetProdReg<StringProdRegs>(prodRegsValues, "Mode", "AdaptationManagerGlobal", side).Value);
    }
}
