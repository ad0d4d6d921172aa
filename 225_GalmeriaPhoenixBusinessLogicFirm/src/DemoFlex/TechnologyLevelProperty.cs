/*
 * A name/value pair taken from the name and value attributes of a Property element, kept as
 * strings with no parsing.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DemoFlex
{
    [XmlRoot("Property"), DataContract]
    public class TechnologyLevelProperty
    {
        [XmlAttribute("name"), DataMember]
        public string Name { get; set; }

        [XmlAttribute("value"), DataMember]
        public string Value { get; set; }
    }
}
