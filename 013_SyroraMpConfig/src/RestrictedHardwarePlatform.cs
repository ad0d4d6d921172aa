namespace Syrora.MpConfig
{
    /// <summary>
    /// Represents a restricted hardware platform.
    /// </summary>
    public class RestrictedHardwarePlatform
    {
        /// <summary>
        /// Gets or sets the name of the restricted hardware platform.
        /// </summary>
        /// <value>
        /// The name of the restricted hardware platform.
        /// </value>
        public string HardwarePlatform;

        /// <summary>
        /// Gets or sets a value indicating whether the full hardware platform is restricted.
        /// </summary>
        /// <value>
        /// A value indicating whether the full hardware platform is restricted.
        /// <c>True</c> if the full hardware platform is restricted; otherwise, <c>false</c>.
        /// </value>
        public bool FullHardwarePlatformRestricted;

        /// <summary>
        /// Restrictions for HIPC Variations.
        /// </summary>
        public string[] Restrictions;
    }
}
