namespace Syrora.MpConfig
{
    using System.Xml.Linq;

    /// <summary>
    /// Encapsulation for HIID interface representation.
    /// </summary>
    public class HiidInterface
    {
        /// <summary>
        /// Gets or sets HIID part of the COVI document.
        /// </summary>
        public XElement Document { get; set; }

        /// <summary>
        /// Gets or sets interface version.
        /// </summary>
        public System.Version Version { get; set; }
    }
}
