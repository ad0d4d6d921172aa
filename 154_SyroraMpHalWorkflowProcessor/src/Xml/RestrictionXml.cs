/*
 * XML shape of a single restriction, held as its raw Value string.
 */
using System.Xml.Serialization;

namespace Syrora.MpHal.WorkflowProcessor.Xml
{
    public class RestrictionXml
    {
        [XmlAttribute("Value")]
        public string Value { get; set; }
    }
}
