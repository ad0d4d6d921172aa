namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Constants for DECS.
    /// </summary>
    public static class DECSTrimmerConstants
    {
        /// <summary>
        /// DECS trimmer unit.
        /// </summary>
        public const string DECSUnit = "DECS";

        /// <summary>
        /// Gain relax trimmer name.
        /// </summary>
        public const string GainRelaxTrimmerName = "GainRelax";

        /// <summary>
        /// Gain relax sidable trimmer name.
        /// </summary>
        public const string GainRelaxSideableTrimmerName = "GainRelaxSideable";

        /// <summary>
        /// Compression relax trimmer.
        /// </summary>
        public const string CompressionRelaxTrimmerName = "CompressionRelax";
    }
}
