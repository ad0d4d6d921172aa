using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Syrora.SoundStudio.Model.Resources;

namespace Syrora.SoundStudio.Model
{
    /// <summary>
    /// Model class representing a picture.
    /// </summary>
    [XmlType("PictureModel", Namespace = Models.Ns)]
    [XmlRoot("Picture", Namespace = Models.Ns)]
    public sealed class PictureModel : ICollectionItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PictureModel"/> class.
        /// </summary>
        public PictureModel()
        {
            // Getter-only list; XmlSerializer adds items to this instance, so it must be created
            // here.
            Resources = new List<ResourceModel>();
        }

        /// <summary>
        /// Gets or sets the id of the picture.
        /// The id is a <see cref="Guid"/> value.
        /// </summary>
        [XmlAttribute("id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets the resources.
        /// </summary>
        [XmlArray("resources", Namespace = Models.ResourcesNs)]
        [XmlArrayItem("resource", Namespace = Models.ResourcesNs)]
        public List<ResourceModel> Resources { get; }

        /// <summary>
        /// Gets or sets the raw resource URI.
        /// </summary>
        [XmlAttribute("resourceUri")]
        public string ResourceUri { get; set; }

        /// <summary>
        /// Gets or sets the thumbnail resource URI.
        /// </summary>
        [XmlAttribute("thumbnailResourceUri")]
        public string ThumbnailResourceUri { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// This is only used if <see name="Resources" /> contains no resource with name "title".
        /// </summary>
        [XmlAttribute("title")]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this picture is flagged as a filler picture (for various layout hacks).
        /// Filler pictures will not be shown in UI lists.
        /// </summary>
        [XmlAttribute("isFiller")]
        public bool IsFiller { get; set; }
    }
}
