/*
 * Refers to a sound by Guid and title; BackgroundModel holds one as its sound element.
 */
namespace Syrora.SoundStudio.Model
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Model type for a sound reference.
    /// </summary>
    [XmlType("SoundReferenceModel", Namespace = Models.Ns)]
    [XmlRoot("sound", Namespace = Models.Ns)]
    public sealed class SoundReferenceModel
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
