using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    /// <summary>
    /// A type for defining pair values(tone, number of steps)
    /// </summary>
    [DataContract(Namespace = "")]
    public class ValuesDefinition
    {
        /// <summary>
        /// The configuration key of all values.
        /// </summary>
        [DataMember]
        [XmlAttribute("ConfigurationKey")]
        public string[] ConfigurationKey { get; set; }
        /// <summary>
        /// The all values.
        /// </summary>
        [DataMember]
        [XmlAttribute("Values")]
        public double[] Values { get; set; }
        /// <summary>
        /// The all indexes.
        /// </summary>
        [DataMember]
        [XmlAttribute("Index")]
        public int[] Index { get; set; }

        /// <summary>
        /// Determines if indexes exist.
        /// </summary>
        public bool HasIndexes => Index != null && Index.Length > 0;
        /// <summary>
        /// Determines if values exist.
        /// </summary>
        public bool HasValues => Values != null && Values.Length > 0;
    }
}
