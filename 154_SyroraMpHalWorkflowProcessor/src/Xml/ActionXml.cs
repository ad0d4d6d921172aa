/*
 * XML shape of one action: a Name attribute plus Inputs and Outputs wrapper elements that hold
 * unqualified Input and Output parameter entries.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Syrora.MpHal.WorkflowProcessor.Xml
{
    public class ActionXml
    {
        /// <summary>
        /// The collections start empty, so a new instance never exposes null lists.
        /// </summary>
        public ActionXml()
        {
            Inputs = new Collection<ParameterXml>();
            Outputs = new Collection<ParameterXml>();
        }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlArray("Inputs", Namespace = ""), XmlArrayItem("Input", Namespace = "")]
        public Collection<ParameterXml> Inputs { get; set; }

        [XmlArray("Outputs", Namespace = ""), XmlArrayItem("Output", Namespace = "")]
        public Collection<ParameterXml> Outputs { get; set; }
    }
}
