/*
 * XML-serializable enable entry. SensorName and Enable are written as attributes and Groups as an
 * array of GroupName elements. The constructor creates Groups because its setter is private, so
 * the list is never null after construction and is filled in place.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    public class SensorEnable
    {
        public SensorEnable()
        {
            Groups = new List<string>();
        }

        [XmlAttribute]
        public string SensorName { get; set; }

        [XmlAttribute]
        public bool Enable { get; set; }

        [XmlArray]
        [XmlArrayItem(ElementName = "GroupName")]
        public List<string> Groups { get; private set; }
    }
}
