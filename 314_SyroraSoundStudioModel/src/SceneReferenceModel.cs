/*
 * Refers to a scene by Guid and title, and is the base that beam settings and timed references
 * each extend with one attribute.
 */
using System;
using System.Xml.Serialization;

namespace Syrora.SoundStudio.Model
{
    /// <summary>
    /// A Scene Reference.
    /// </summary>
    [XmlType("SceneReferenceModel", Namespace = Models.Ns)]
    [XmlRoot("sceneReference", Namespace = Models.Ns)]
    public class SceneReferenceModel
    {
        [XmlAttribute("refTitle")]
        public string RefTitle { get; set; }

        [XmlAttribute("refId")]
        public Guid RefId { get; set; }
    }
}
