/*
 * XML-serializable root whose entries are written as an array of Entry elements.
 */
using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    [Serializable]
    public class NoiseSuppressionClassificationData
    {
        [XmlArray]
        [XmlArrayItem("Entry")]
        public NoiseSuppressionClassificationDataEntry[] Entries { get; set; }
    }
}
