namespace Syrora.SoundStudio.Model
{
    /// <summary>
    /// Model constants.
    /// </summary>
    public static class Models
    {
        /// <summary>
        /// Gets the XML namespace of the core models.
        /// </summary>
        public const string Ns = "http://schemas.syrora.com/dtc/soundStudio/";

        /// <summary>
        /// Gets the XML namespace of the resources.
        /// </summary>
        public const string ResourcesNs = "http://schemas.syrora.com/dtc/soundStudio/resources/";
    }
}
