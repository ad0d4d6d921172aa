/*
 * Root document shape for an actions interface: the variable types it uses and the actions, each
 * with input and output parameters. The root element is namespace-qualified, while the wrapper and
 * item elements are not.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Syrora.MpHal.WorkflowProcessor.Xml
{
    [XmlRoot(ElementName = "ActionsInterface", Namespace = "http://www.syrora.com/Impact")]
    public class ActionsInterfaceXml
    {
        public ActionsInterfaceXml()
        {
            VariableTypes = new Collection<VariableTypeXml>();
            Actions = new Collection<ActionXml>();
        }

        [XmlArray("VariableTypes", Namespace = ""), XmlArrayItem("VariableType", Namespace = "")]
        public Collection<VariableTypeXml> VariableTypes { get; set; }

        [XmlArray("Actions", Namespace = ""), XmlArrayItem("Action", Namespace = "")]
        public Collection<ActionXml> Actions { get; set; }
    }
}
