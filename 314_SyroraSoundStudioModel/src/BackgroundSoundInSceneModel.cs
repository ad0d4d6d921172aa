/*
 * Ties a scene to a background by Guid and title, with its volume and mute flag, all as XML
 * attributes.
 */
namespace Syrora.SoundStudio.Model
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    /// <summary>
    /// Model class representing background sound in a scene.
    /// </summary>
    [XmlType("BackgroundSoundInSceneModel", Namespace = Models.Ns)]
    [XmlRoot("backgroundReference", Namespace = Models.Ns)]
    public sealed class BackgroundSoundInSceneModel
    {
        [XmlAttribute("refTitle")]
        public string RefTitle { get; set; }

        [XmlAttribute("refId")]
        public Guid RefId { get; set; }

        /// <summary>
        /// No DefaultValue, so it is always written; a missing attribute reads back as 0.
        /// </summary>
        [XmlAttribute("volume")]
        public double Volume { get; set; }

        /// <summary>
        /// XmlSerializer omits the attribute when it is false.
        /// </summary>
        [XmlAttribute("isMuted")]
        [DefaultValue(false)]
        public bool IsMuted { get; set; }
    }
}
