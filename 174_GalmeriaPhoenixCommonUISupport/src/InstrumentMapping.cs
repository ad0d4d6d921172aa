using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Mapping item type.
    /// </summary>
    [System.Serializable]
    public class InstrumentMapping
    {
        /// <summary>
        /// Gets or sets the style which identifies the instrument configuration this mapping applies to.
        /// </summary>
        [XmlAttribute]
        public string Style { get; set; }
        
        /// <summary>
        /// Gets the set of filter items that applies to <see cref="Style"/> in order to determine if a specific mapping configuration qualifies.
        /// </summary>
        [XmlArrayItem(ElementName = "CustomFilter", Type = typeof(CustomFilter))]
        [XmlArrayItem(ElementName = "ConfigurationFilter", Type = typeof(ConfigurationFilter))]
        public List<FilterBase> Filters
        {
            // Getter only with a ready list, so deserialization adds the CustomFilter and
            // ConfigurationFilter elements into it, keeping their file order.
            get { return this.filters; }
        }

        private readonly List<FilterBase> filters = new List<FilterBase>();
        
        /// <summary>
        /// Gets or sets the features node for this instrument to image mapping.
        /// </summary>
        [XmlElement]
        public FeaturesNode Features { get; set; }


        /// <summary>
        /// Gets or sets the graphics key prefix for this instrument to image mapping.
        /// </summary>
        [XmlAttribute]
        public string GraphicsKeyPrefix { get; set; }
    }
}
