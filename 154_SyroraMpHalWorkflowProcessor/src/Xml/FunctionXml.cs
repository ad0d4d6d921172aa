/*
 * XML shape of a function entry: Name, Path, HelperName and Version attributes, plus lists of
 * input and output parameters.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Syrora.MpHal.WorkflowProcessor.Xml
{
    public class FunctionXml
    {
        public FunctionXml()
        {
            Inputs = new Collection<ParameterXml>();
            Outputs = new Collection<ParameterXml>();
        }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Path { get; set; }

        [XmlAttribute]
        public string HelperName { get; set; }

        [XmlAttribute(AttributeName = "Version")]
        public string VersionXml { get; set; }

        /// <summary>
        /// Parsed by System.Version on every read, so a value such as 1.2.3 works. A missing or
        /// malformed attribute throws when this property is read, not during deserialization.
        /// </summary>
        [XmlIgnore]
        public Version Version => new Version(this.VersionXml);

        [XmlArray("Inputs", Namespace = ""), XmlArrayItem("Input", Namespace = "")]
        public Collection<ParameterXml> Inputs { get; set; }

        [XmlArray("Outputs", Namespace = ""), XmlArrayItem("Output", Namespace = "")]
        public Collection<ParameterXml> Outputs { get; set; }
    }
}
