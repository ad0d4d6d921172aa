/*
 * Refers to a picture by Guid and title; scenes and sounds hold one as their picture element.
 */
namespace Syrora.SoundStudio.Model
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Model type for a picture reference.
    /// </summary>
    [XmlType("PictureReferenceModel", Namespace = Models.Ns)]
    [XmlRoot("picture", Namespace = Models.Ns)]
    public sealed class PictureReferenceModel
    {
        [XmlAttribute("refId")]
        public Guid RefId { get; set; }

        /// <summary>
        /// A null title is left out of the XML.
        /// </summary>
        [XmlAttribute("refTitle")]
        public string RefTitle { get; set; }
    }
}
