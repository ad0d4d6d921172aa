namespace Syrora.MpConfig
{
    /// <summary>
    /// UTL (Embedded utility storage) service identification.
    /// </summary>
    public class UtlServiceIdentification
    {
        /// <summary>
        /// Service ID in storage file
        /// </summary>
        public uint? ServiceId;

        /// <summary>
        /// Service name. Human readable and for log reading.
        /// </summary>
        public string ServiceName;

        /// <summary>
        /// Service version.
        /// </summary>
        public System.Version Version;
    }
}
