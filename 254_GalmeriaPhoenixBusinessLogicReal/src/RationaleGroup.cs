/*
 * Sorts fitting rationale names into groups by exact, case-sensitive comparison against fixed
 * names. A null or unlisted name makes every predicate return false.
 */
namespace Galmeria.Phoenix.BusinessLogic.RealEarEngine
{
    public static class RationaleGroup
    {
        public static bool IsVAC(string rationaleName) =>
            rationaleName == @"FVM.FittingRationale.VACPlus";

        public static bool IsDSE(string rationaleName) =>
            rationaleName == @"FVM.FittingRationale.DSESP" ||
            rationaleName == @"FVM.FittingRationale.DSElin";

        public static bool IsDSL(string rationaleName) =>
            rationaleName == @"FVM.FittingRationale.DSL50aAdult" ||
            rationaleName == @"FVM.FittingRationale.DSL50aPaed";

        /// <summary>
        /// Four names count as this group: the two Bernafit names and NALNL1BC as well as
        /// FVM.FittingRationale.NALNL1.
        /// </summary>
        public static bool IsNALNl1(string rationaleName) =>
            rationaleName == @"FVM.FittingRationale.NALNL1" ||
            rationaleName == @"FVM.FittingRationale.BernafitComfort" ||
            rationaleName == @"FVM.FittingRationale.BernafitNL" ||
            rationaleName == @"FVM.FittingRationale.NALNL1BC";


        public static bool IsNALNl2(string rationaleName)
            => rationaleName == @"FVM.FittingRationale.NALNL2";


        /// <summary>
        /// True for either NAL group or the DSL group; VACPlus and both DSE names give false.
        /// </summary>
        public static bool IsNalOrDsl(string rationaleName) =>
            IsNALNl1(rationaleName) || IsNALNl2(rationaleName) || IsDSL(rationaleName);
    }
}
