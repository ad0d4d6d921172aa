/*
 * Persists application settings as attributes of one hcpData element, and four lists of scene
 * references as wrapped scene elements.
 */
namespace Syrora.SoundStudio.Model.Hcp
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;

    /// <summary>
    /// Model representing the HCP application data.
    /// </summary>
    [XmlType("HcpDataModel", Namespace = Models.Ns)]
    [XmlRoot("hcpData", Namespace = Models.Ns)]
    public sealed class HcpDataModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HcpDataModel" /> class.
        /// </summary>
        public HcpDataModel()
        {
            // XmlSerializer fills these get-only lists by adding to the instances made here, so
            // each must exist before deserialization starts.
            FavoriteScenes = new List<TimedSceneReferenceModel>();
            RecentScenes = new List<TimedSceneReferenceModel>();
            SavedScenes = new List<TimedSceneReferenceModel>();
            BeamingSettings = new List<SceneBeamSettingsModel>();
            // XmlSerializer runs this constructor first, so a document without these attributes
            // keeps both screens shown; false values are still written and read back.
            ShowWelcomeScreen = true;
            ShowSetupScreen = true;
            AutoplayScenes = false;
        }

        [XmlAttribute("showWelcomeScreen")]
        public bool ShowWelcomeScreen { get; set; }

        [XmlAttribute("showSetupScreen")]
        public bool ShowSetupScreen { get; set; }

        [XmlAttribute("autoplayScenes")]
        public bool AutoplayScenes { get; set; }

        [XmlAttribute("loopScenes")]
        public bool LoopScenes { get; set; }

        /// <summary>
        /// DefaultValue(false) omits the attribute when false, so a file without it reads as false.
        /// </summary>
        [XmlAttribute("sceneListenerDirectedUp")]
        [DefaultValue(false)]
        public bool SceneListenerDirectedUp { get; set; }

        /// <summary>
        /// Written by enum member name; a missing attribute leaves Meters, the zero value.
        /// </summary>
        [XmlAttribute("sceneUnits")]
        public MeasurementUnits SceneUnits { get; set; }

        [XmlAttribute("applicationCulture")]
        public string ApplicationCulture { get; set; }

        [XmlAttribute("contentCulture")]
        public string ContentCulture { get; set; }

        [XmlArray("favoriteScenes")]
        [XmlArrayItem("scene")]
        public List<TimedSceneReferenceModel> FavoriteScenes { get; }

        [XmlArray("recentScenes")]
        [XmlArrayItem("scene")]
        public List<TimedSceneReferenceModel> RecentScenes { get; }

        [XmlArray("savedScenes")]
        [XmlArrayItem("scene")]
        public List<TimedSceneReferenceModel> SavedScenes { get; }

        /// <summary>
        /// Items reuse the scene element name but also carry a beamType attribute beside refId and
        /// refTitle.
        /// </summary>
        [XmlArray("beamingSettings")]
        [XmlArrayItem("scene")]
        public List<SceneBeamSettingsModel> BeamingSettings { get; }

        [XmlAttribute("defaultImportSoundsPath")]
        public string DefaultImportSoundsPath { get; set; }

        [XmlAttribute("windowState")]
        public string WindowState { get; set; }
    }
}
