using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Syrora.SoundStudio.Model.Resources;

namespace Syrora.SoundStudio.Model
{
    /// <summary>
    /// Model class representing a tag.
    /// </summary>
    [XmlType("TagModel", Namespace = Models.Ns)]
    [XmlRoot("tag", Namespace = Models.Ns)]
    public sealed class TagModel : ICollectionItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TagModel"/> class.
        /// </summary>
        public TagModel()
        {
            // Regular is the value a tag gets when the class attribute is absent from the XML.
            Class = TagClass.Regular;
            // Getter-only list, created here so deserialization can add resource entries to it.
            Resources = new List<ResourceModel>();
        }

        /// <summary>
        /// Gets or sets the id of the tag.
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
        /// Gets or sets the class of the tag.
        /// </summary>
        [XmlAttribute("class")]
        public TagClass Class { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// This is only used if <see name="Resources" /> contains no resource with name "title".
        /// </summary>
        [XmlAttribute("title")]
        public string Title { get; set; }
    }
}
