/*
 * Holds one view name, read from the XML attribute Name.
 */
using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Serializable()]
    public class ProgramSelectorConfigurationView
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }
    }
}
