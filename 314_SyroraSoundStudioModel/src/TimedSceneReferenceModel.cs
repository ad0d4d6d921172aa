/*
 * Adds a last access time to an inherited scene reference; HcpDataModel keeps favorite, recent and
 * saved scenes as lists of it.
 */
namespace Syrora.SoundStudio.Model
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Model type for a scene reference.
    /// </summary>
    [XmlType("TimedSceneReferenceModel", Namespace = Models.Ns)]
    [XmlRoot("timedSceneReference", Namespace = Models.Ns)]
    public sealed class TimedSceneReferenceModel : SceneReferenceModel
    {
        [XmlAttribute("lastAccessTime")]
        public DateTime LastAccessTime { get; set; }
    }
}
