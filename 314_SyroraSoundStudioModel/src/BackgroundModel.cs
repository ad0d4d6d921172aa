using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Syrora.SoundStudio.Model.Resources;

namespace Syrora.SoundStudio.Model
{
    /// <summary>
    /// Model representing a BackgroundSound item.
    /// </summary>
    [XmlType("BackgroundModel", Namespace = Models.Ns)]
    [XmlRoot("Background", Namespace = Models.Ns)]
    public sealed class BackgroundModel : ICollectionItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BackgroundModel" /> class.
        /// </summary>
        public BackgroundModel()
        {
            // Resources has no setter, so XmlSerializer fills this list in place when reading; it
            // must exist before deserialization starts.
            Resources = new List<ResourceModel>();
        }

        /// <summary>
        /// Gets or sets the id of the background.
        /// The id is a <see cref="Guid" /> value.
        /// </summary>
        [XmlAttribute("id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the title of the background.
        /// </summary>
        [XmlAttribute("title")]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the symbol of the background.
        /// </summary>
        [XmlAttribute("symbol")]
        public SoundSymbol Symbol { get; set; }

        /// <summary>
        /// Gets or sets the reverberation of the background.
        /// </summary>
        [XmlAttribute("reverberation")]
        public Reverberation Reverberation { get; set; }

        /// <summary>
        /// Gets or sets the sound of the background.
        /// </summary>
        [XmlElement("sound")]
        public SoundReferenceModel Sound { get; set; }

        /// <summary>
        /// Gets the resources.
        /// </summary>
        [XmlArray("resources", Namespace = Models.ResourcesNs)]
        [XmlArrayItem("resource", Namespace = Models.ResourcesNs)]
        public List<ResourceModel> Resources { get; }
    }
}
