/*
 * Describes one technology level read from XML or a data contract: a comma-separated
 * instrumentKeys attribute, exposed as a trimmed array, plus a list of name/value properties.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DemoFlex
{
    [DataContract, XmlRoot]
    public class TechnologyLevelDescription
    {
        [XmlAttribute("instrumentKeys"), DataMember]
        public string InstrumentKeysAsString { get; set; }

        public string[] InstrumentKeys
        {
            get
            {
                // The array is rebuilt on every read and needs InstrumentKeysAsString set; "A, B
                // ,C" yields "A", "B", "C", and "" yields one empty key.
                var items = InstrumentKeysAsString.Split(',');
                for (int i = 0; i < items.Length; i++)
                {
                    items[i] = items[i].Trim();
                }
                return items;
            }
        }

        [DataMember]
        [XmlArray("Properties"), XmlArrayItem("Property")]
        public List<TechnologyLevelProperty> Properties { get; set; }
    }
}
