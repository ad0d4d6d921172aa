/*
 * Root document shape for action bindings. It declares the variable types in use, the workflows
 * referenced by link, name and version, and the functions with their parameters. Each list sits
 * inside an unqualified wrapper element.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Syrora.MpHal.WorkflowProcessor.Xml
{
    [XmlRoot(ElementName = "ActionsBindings", Namespace = "http://www.syrora.com/Impact")]
    public class ActionsBindingsXml
    {
        /// <summary>
        /// The lists are created up front, so a new instance starts with empty, non-null
        /// collections.
        /// </summary>
        public ActionsBindingsXml()
        {
            VariableTypes = new Collection<VariableTypeXml>();
            Workflows = new Collection<WorkflowXml>();
            Functions = new Collection<FunctionXml>();
        }

        [XmlArray("VariableTypes", Namespace = ""), XmlArrayItem("VariableType", Namespace = "")]
        public Collection<VariableTypeXml> VariableTypes { get; set; }

        [XmlArray("Workflows", Namespace = ""), XmlArrayItem("Workflow", Namespace = "")]
        public Collection<WorkflowXml> Workflows { get; set; }

        [XmlArray("Functions", Namespace = ""), XmlArrayItem("Function", Namespace = "")]
        public Collection<FunctionXml> Functions { get; set; }
    }
}
