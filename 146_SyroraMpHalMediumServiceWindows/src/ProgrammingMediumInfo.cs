namespace Syrora.MpHal.MediumService.Windows
{
    /// <summary>
    /// Provides a memory structure for holding information about a programming medium.
    /// </summary>
    public class ProgrammingMediumInfo
    {
        /// <summary>
        /// Gets the USB Vendor ID of the medium.
        /// </summary>
        public string VID { get; internal set; }

        /// <summary>
        /// Gets the USB Product ID of the medium.
        /// </summary>
        public string PID { get; internal set; }

        /// <summary>
        /// Gets the name of the medium.
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// Gets the type/service name of the medium's programming service.
        /// </summary>
        public string ProgrammingMediumType { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the medium supports wireless programming.
        /// </summary>
        public bool SupportsWireless { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the medium is available (i.e. present).
        /// </summary>
        public bool IsAvailable { get; internal set; }

        /// <summary>
        /// Gets the service for this medium.
        /// </summary>
        public string Service { get; internal set; }
    }
}
