namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Gain trimmer constants
    /// </summary>
    public static class GainTrimmerConstants
    {
        /// <summary>
        /// Gain trimmer unit.
        /// </summary>
        public const string GainUnit = "Gain";

        /// <summary>
        /// Gain STIG trimmer name.
        /// </summary>
        public const string TimmerNameGainStIG = "GainSTIG";

        /// <summary>
        /// Gain STIG Collapsed trimmer name.
        /// </summary>
        public const string TrimmerNameGainStIGCollapsed = "CollapsedGainSTIG";

        /// <summary>
        /// Trimmer name for uncollapased gain.
        /// </summary>
        public const string TrimmerNameGainFull = "Gain";

        /// <summary>
        /// Trimmer name for collapsed gain.
        /// </summary>
        public const string TrimmerNameGainCollapsed = "CollapsedGain";

        /// <summary>
        /// Trimmer name for collapsed 3 gain.
        /// </summary>
        public const string TrimmerNameCollapsed3Gain = "Collapsed3Gain";

        /// <summary>
        /// Trimmer name for collapsed 6 gain.
        /// </summary>
        public const string TrimmerNameCollapsed6Gain = "Collapsed6Gain";

        /// <summary>
        /// Trimmer name for collapsed 16 gain.
        /// </summary>
        public const string TrimmerNameCollapsed16Gain = "Collapsed16Gain";

        /// <summary>
        /// Trimmer name for uncollapsed mpo.
        /// </summary>
        public const string TrimmerNameMpoFull = "MPO";

        /// <summary>
        /// Trimmer name for collapsed mpo.
        /// </summary>
        public const string TrimmerNameMpoCollapsed = "CollapsedMPO";

        /// <summary>
        /// Trimmer name for collapsed 3 mpo.
        /// </summary>
        public const string TrimmerNameCollapsed3Mpo = "Collapsed3MPO";

        /// <summary>
        /// Trimmer name for collapsed 6 mpo.
        /// </summary>
        public const string TrimmerNameCollapsed6Mpo = "Collapsed6MPO";

        /// <summary>
        /// Trimmer name for collapsed 16 mpo.
        /// </summary>
        public const string TrimmerNameCollapsed16Mpo = "Collapsed16MPO";

        /// <summary>
        /// Compression trimmer name.
        /// </summary>
        public const string TrimmerNameCompression = "Compression";

        /// <summary>
        /// 3-channel Compression trimmer name.
        /// </summary>
        public const string TrimmerNameCollapsed3Compression = "Collapsed3Compression";

        /// <summary>
        /// 6-channel Compression trimmer name.
        /// </summary>
        public const string TrimmerNameCollapsed6Compression = "Collapsed6Compression";

        /// <summary>
        /// 16-channel Compression trimmer name.
        /// </summary>
        public const string TrimmerNameCollapsed16Compression = "Collapsed16Compression";

        /// <summary>
        /// Compression collapse switch trimmer name.
        /// </summary>
        public const string TrimmerNameCompressionCollapsed = "CollapsedCompression";

        /// <summary>
        /// MPO is a VirtualTrimmerHelper row name.
        /// It is a virtual trimmer that sits next to the others in a collapsed group.
        /// </summary>
        public const string MpoRowName = "MPO";

        /// <summary>
        /// Compression speed trimmer name.
        /// </summary>
        public const string TrimmerNameCompressionSpeed = "CompressionSpeed";
    }
}
