/*
 * One XML entry mapping a noise-suppression variant to its classification, both stored as
 * attributes.
 */
using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    [Serializable]
    public class NoiseSuppressionClassificationDataEntry
    {
        [XmlAttribute]
        public NoiseSuppressionVariant Variant { get; set; }

        [XmlAttribute]
        public NoiseSuppressionVariantClassification Classification { get; set; }
    }
}
