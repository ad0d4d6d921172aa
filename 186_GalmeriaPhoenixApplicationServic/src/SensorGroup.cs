/*
 * XML-serialized switch that pairs a group name with an enable flag, both stored as attributes.
 */
using System.Xml.Serialization;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    public class SensorGroup
    {
        [XmlAttribute]
        public string GroupName { get; set; }

        [XmlAttribute]
        public bool Enable { get; set; }
    }
}
