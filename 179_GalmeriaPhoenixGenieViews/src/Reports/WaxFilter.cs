/*
 * XML-serialized filter entry: FilterType and KitKey are written as attributes, and each KitValues
 * string as a repeated KitValue element.
 */
using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.GenieViews.Reports
{
    [Serializable]
    public class WaxFilter
    {
        [XmlAttribute]
        public string FilterType { get; set; }
        [XmlAttribute]
        public string KitKey { get; set; }
        [XmlElement("KitValue", typeof(string))]
        public string[] KitValues { get; set; }
    }
}
