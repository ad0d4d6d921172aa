using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Syrora.SoundStudio.Model.Resources;

namespace Syrora.SoundStudio.Model
{
    /// <summary>
    /// Model class for a root model class.
    /// </summary>
    [XmlType("ContentPackageModel", Namespace = Models.Ns)]
    [XmlRoot("contentPackage", Namespace = Models.Ns)]
    public sealed class ContentPackageModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContentPackageModel"/> class.
        /// </summary>
        public ContentPackageModel()
        {
            // All six collections are getter-only, so XmlSerializer appends into these instances;
            // an empty element or a missing one leaves an empty list, never null.
            Tags = new List<TagModel>();
            Pictures = new List<PictureModel>();
            Sounds = new List<SoundModel>();
            Backgrounds = new List<BackgroundModel>();
            Scenes = new List<SceneModel>();
            Resources = new List<ResourceModel>();
        }

        /// <summary>
        /// Gets or sets the id of the content package.
        /// The id is a <see cref="Guid"/> value.
        /// </summary>
        [XmlAttribute("id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this content package is a preset content.
        /// </summary>
        [XmlAttribute("isPreset")]
        public bool IsPreset { get; set; }

        /// <summary>
        /// Gets the resources.
        /// </summary>
        [XmlArray("resources", Namespace = Models.ResourcesNs)]
        [XmlArrayItem("resource", Namespace = Models.ResourcesNs)]
        public List<ResourceModel> Resources { get; }

        /// <summary>
        /// Gets the scenes of the content package.
        /// </summary>
        [XmlArray("scenes")]
        [XmlArrayItem("scene")]
        public List<SceneModel> Scenes { get; }

        /// <summary>
        /// Gets the picture of the content package.
        /// </summary>
        [XmlArray("pictures")]
        [XmlArrayItem("picture")]
        public List<PictureModel> Pictures { get; }

        /// <summary>
        /// Gets the sounds of the content package.
        /// </summary>
        [XmlArray("sounds")]
        [XmlArrayItem("sound")]
        public List<SoundModel> Sounds { get; }

        /// <summary>
        /// Gets the backgrounds of the content package.
        /// </summary>
        [XmlArray("backgrounds")]
        [XmlArrayItem("background")]
        public List<BackgroundModel> Backgrounds { get; }

        /// <summary>
        /// Gets the tags of the content package.
        /// </summary>
        [XmlArray("tags")]
        [XmlArrayItem("tag")]
        public List<TagModel> Tags { get; }

        /// <summary>
        /// Gets or sets the title.
        /// This is only used if <see name="Resources" /> contains no resource with name "title".
        /// </summary>
        [XmlAttribute("title")]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the version of the content package.
        /// </summary>
        [XmlAttribute("version")]
        public long Version { get; set; }
    }
}
