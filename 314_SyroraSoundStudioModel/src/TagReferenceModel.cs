/*
 * Refers to a tag by Guid and title; sounds and scenes keep lists of these under their tags
 * element.
 */
using System;
using System.Xml.Serialization;

namespace Syrora.SoundStudio.Model
{
    /// <summary>
    /// Model type for a tag reference.
    /// </summary>
    [XmlType("TagReferenceModel", Namespace = Models.Ns)]
    [XmlRoot("tagReference", Namespace = Models.Ns)]
    public sealed class TagReferenceModel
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
