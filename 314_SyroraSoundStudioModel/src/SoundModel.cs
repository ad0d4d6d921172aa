using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using Syrora.SoundStudio.Model.Resources;

namespace Syrora.SoundStudio.Model
{
    /// <summary>
    /// Model class representing a sound.
    /// </summary>
    [XmlType("SoundModel", Namespace = Models.Ns)]
    [XmlRoot("sound", Namespace = Models.Ns)]
    public sealed class SoundModel : ICollectionItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SoundModel"/> class.
        /// </summary>
        public SoundModel()
        {
            // Getter-only lists must exist before deserialization adds items.
            Tags = new List<TagReferenceModel>();
            Resources = new List<ResourceModel>();
            // Matches the DefaultValue on Symbol, so None is left out on write and restored on
            // read when the attribute is absent.
            Symbol = SoundSymbol.None;
        }

        /// <summary>
        /// Gets or sets the id of the sound.
        /// The id is a <see cref="Guid"/> value.
        /// </summary>
        [XmlAttribute("id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the title of the sound.
        /// This is only used if <see name="Resources" /> contains no resource with name "title".
        /// </summary>
        [XmlAttribute("title")]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the URI to the audio resource.
        /// </summary>
        [XmlAttribute("audioResourceUri")]
        public string AudioResourceUri { get; set; }

        /// <summary>
        /// Gets or sets the symbol of the sound.
        /// </summary>
        [XmlAttribute("symbol")]
        [DefaultValue(SoundSymbol.None)]
        public SoundSymbol Symbol { get; set; }

        /// <summary>
        /// Gets or sets whether the sound has been hidden.
        /// </summary>
        [XmlAttribute("isHidden")]
        [DefaultValue(false)]
        public bool IsHidden { get; set; }

        // we have to convert manually; XmlConvert.ToDateTime will not return
        // exactly the same values for some special cases (for example: 2013-01-01 00:00:00 == 2013-01-01 01:00:00)
        /// <summary>
        /// Gets or sets the creation timestamp (UTC).
        /// </summary>
        [XmlIgnore]
        public DateTime CreationTimestamp { get; set; }

        /// <summary>
        /// Gets the tags of the sound.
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
        /// Gets or sets the creation timestamp (UTC) as an ISO 8601 string (for XML serialization usage only).
        /// </summary>
        [XmlAttribute("creationTimestamp")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string CreationTimestampForXml
        {
            // Values are written in UTC and read back as local time, so CreationTimestamp after
            // loading has local Kind.
            get
            {
                // MinValue marks an unset timestamp; returning null leaves the attribute out
                // entirely.
                if (CreationTimestamp == DateTime.MinValue)
                {
                    return null;
                }

                return XmlConvert.ToString(CreationTimestamp, XmlDateTimeSerializationMode.Utc);
            }
            // A null or blank attribute maps back to MinValue, the same marker the getter uses for
            // an unset timestamp.
            set { CreationTimestamp = string.IsNullOrWhiteSpace(value) ? DateTime.MinValue : XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Local); }
        }

        /// <summary>
        /// Optional picture for the sound; null when the element is absent.
        /// </summary>
        [XmlElement("picture")]
        public PictureReferenceModel Picture { get; set; }

        /// <summary>
        /// Gets or sets the duration of the audio in TimeSpan string format (for possible display purposes only).
        /// </summary>
        [XmlAttribute("duration")]
        public string Duration { get; set; }
    }
}
