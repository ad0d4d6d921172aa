using System.Xml.Serialization;

namespace Syrora.SoundStudio.Model
{
    /// <summary>
    /// The Scene Beaming Settings.
    /// </summary>
    [XmlType("SceneBeamSettingsModel", Namespace = Models.Ns)]
    [XmlRoot("sceneBeamSettings", Namespace = Models.Ns)]
    public class SceneBeamSettingsModel : SceneReferenceModel
    {
        /// <summary>
        /// Type of the beam.
        /// </summary>
        [XmlAttribute("beamType")]
        public BeamType BeamType { get; set; }
    }
}
