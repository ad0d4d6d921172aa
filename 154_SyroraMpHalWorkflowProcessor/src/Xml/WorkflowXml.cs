/*
 * XML shape of a workflow reference: Link, Name and Version attributes, kept as raw strings.
 */
using System.Xml.Serialization;

namespace Syrora.MpHal.WorkflowProcessor.Xml
{
    public class WorkflowXml
    {
        [XmlAttribute]
        public string Link { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Version { get; set; }
    }
}
