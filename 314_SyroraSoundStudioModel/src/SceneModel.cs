namespace Syrora.SoundStudio.Model
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using Resources;

    /// <summary>
    /// Model class for a scene.
    /// </summary>
    [XmlType("SceneModel", Namespace = Models.Ns)]
    [XmlRoot("scene", Namespace = Models.Ns)]
    public sealed class SceneModel : ICollectionItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SceneModel" /> class.
        /// </summary>
        public SceneModel()
        {
            // Getter-only lists, created here so XmlSerializer can fill them in place.
            Sounds = new List<SoundInSceneModel>();
            Tags = new List<TagReferenceModel>();
            Resources = new List<ResourceModel>();
        }

        /// <summary>
        /// Gets or sets the id of the scene.
        /// The id is a <see cref="Guid" /> value.
        /// </summary>
        [XmlAttribute("id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the title of the scene.
        /// This is only used if <see name="Resources" /> contains no resource with name "title".
        /// </summary>
        [XmlAttribute("title")]
        public string Title { get; set; }

        /// <summary>
        /// Optional picture reference for the scene; null when the element is absent.
        /// </summary>
        [XmlElement("picture")]
        public PictureReferenceModel Picture { get; set; }

        /// <summary>
        /// Optional background sound for the scene; null when the element is absent.
        /// </summary>
        [XmlElement("background")]
        public BackgroundSoundInSceneModel Background { get; set; }

        /// <summary>
        /// Gets the tags.
        /// </summary>
        [XmlArray("tags")]
        [XmlArrayItem("tag")]
        public List<TagReferenceModel> Tags { get; }

        /// <summary>
        /// Gets the resources.
        /// </summary>
        [XmlArray("resources", Namespace = Models.ResourcesNs)]
        [XmlArrayItem("resource", Namespace = Models.ResourcesNs)]
        public List<ResourceModel> Resources { get; }

        /// <summary>
        /// Gets the sounds of the scene.
        /// </summary>
        [XmlArray("soundSources")]
        [XmlArrayItem("soundSource")]
        public List<SoundInSceneModel> Sounds { get; }
    }
}
