/*
 * Raw property attributes as read from the XML, later turned into a PropertyDefinitionNode.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition.Xml
{
    /// <summary>
    /// This class represent a Product Registers Property/Feature
    /// </summary>
    public class PropertyXml
    {
        public PropertyXml()
        {
            this.Restrictions = new Collection<RestrictionXml>();
        }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Type { get; set; }

        /// <summary>
        /// Kept as text. The parser trims the brackets and splits on commas, so "[4,2]" becomes {4,
        /// 2}.
        /// </summary>
        [XmlAttribute]
        public string Dimensions { get; set; }

        /// <summary>
        /// Comma-separated doubles parsed with the invariant culture, so "250, 500" becomes {250,
        /// 500} whatever the machine's decimal separator.
        /// </summary>
        [XmlAttribute]
        public string Frequencies { get; set; }

        [XmlAttribute]
        public double MinValue { get; set; }

        [XmlAttribute]
        public double MaxValue { get; set; }

        [XmlAttribute]
        public int Precision { get; set; }

        public string Description { get; set; }

        [XmlArrayItem(ElementName = "Restriction")]
        public Collection<RestrictionXml> Restrictions { get; private set; }

        [XmlAttribute]
        public int MaxBytes { get; set; }
    }
}
