#pragma warning disable SA1615 // Element return value should be documented
#pragma warning disable SA1625 // Element documentation should not be copied and pasted
using System.Xml.Serialization;

namespace Syrora.MpHal.MetaxRuntimeModel
{
    /// <summary>
    /// The annotation information.
    /// </summary>
    internal class AnnotationInfo : Node
    {
        /// <summary>
        /// Gets or sets the summary.
        /// </summary>
        [XmlAttribute("summary")]
        public string Summary { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        [XmlText]
        public string Description { get; set; }
    }
}
