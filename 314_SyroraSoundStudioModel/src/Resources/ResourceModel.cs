namespace Syrora.SoundStudio.Model.Resources
{
    using System.Xml.Serialization;

    /// <summary>
    /// Model class representing a resource.
    /// </summary>
    [XmlType("ResourceModel", Namespace = Models.ResourcesNs)]
    [XmlRoot("resource", Namespace = Models.ResourcesNs)]
    public sealed class ResourceModel
    {
        /// <summary>
        /// Gets or sets the name of the resource.
        /// The name must contain a simple identifier, providing the purpose of the resource.
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the locale of the resource.
        /// The locale must be a valid culture name, for example "en-US".
        /// </summary>
        /// <remarks>
        /// An empty locale must be treated as a "don't care" value.
        /// A locale containing only the language part of the locale string must be considered a higher quality match than
        /// a "don't care" locale.
        /// </remarks>
        [XmlAttribute("locale")]
        public string Locale { get; set; }

        /// <summary>
        /// Gets or sets the string value of the resource.
        /// </summary>
        [XmlAttribute("value")]
        public string Value { get; set; }
    }
}
