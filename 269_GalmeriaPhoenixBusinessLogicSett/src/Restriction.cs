/*
 * XML-mapped restriction that holds only its Type attribute.
 */
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine
{
    public class Restriction {
        [XmlAttribute]
        public string Type { get; set; }
    }
}
