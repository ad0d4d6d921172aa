/*
 * XML shape of a declared variable type: Format, Kind and Name attributes, all kept as raw
 * strings.
 */
using System.Xml.Serialization;

namespace Syrora.MpHal.WorkflowProcessor.Xml
{
    public class VariableTypeXml
    {
        [XmlAttribute]
        public string Format { get; set; }

        [XmlAttribute]
        public string Kind { get; set; }

        [XmlAttribute]
        public string Name { get; set; }
    }
}
