namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Constants for Hi+CROS/CROS fitting prototype.
    /// </summary>
    public static class CrosTrimmerConstants
    {
        /// <summary>
        /// Cros trimmer unit.
        /// </summary>
        public const string TrimmerUnit = "Cros";

        /// <summary>
        /// Cros source mixing trimmer name.
        /// </summary>
        public const string CrosSourceMixingTrimmerName = "CrosSourceMixing";

        /// <summary>
        /// Cros stream balance trimmer name.
        /// </summary>
        public const string CrosStreamBalanceTrimmerName = "CrosStreamBalance";

        /// <summary>
        /// Single Hi and CROS mode: bicros.
        /// </summary>
        public const string BiCrosMode = "MicAndStream";

        /// <summary>
        /// Single Cros mode: standard.
        /// </summary>
        public const string CrosMode = "StreamOnly";

        /// <summary>
        /// Single Hi mode: onlyhi.
        /// </summary>
        public const string OnlyHiMode = "MicOnly";
    }
}
