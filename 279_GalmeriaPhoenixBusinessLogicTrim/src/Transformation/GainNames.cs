/*
 * Names and values for the compression speed ProdRegs entry and the matching trimmer states.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    internal static class GainNames
    {
        public const string CompressionSpeedProdRegsName = "CompressionSpeed";
        public const string CompressionSpeedProdRegsSlowValue = "Slow";
        public const string CompressionSpeedProdRegsFastValue = "Fast";

        public const string CompressionSpeedTrimmerSlowState = "Slow";
        public const string CompressionSpeedTrimmerFastState = "Fast";
        /// <summary>
        /// The default trimmer state is Fast; the ProdRegs values and the trimmer states are
        /// separate constants with equal text, so changing one leaves the other as it is.
        /// </summary>
        public const string CompressionSpeedTrimmerDefaultState = CompressionSpeedTrimmerFastState;
    }
}
