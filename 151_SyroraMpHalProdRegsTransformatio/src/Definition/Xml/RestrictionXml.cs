/*
 * One allowed value. The parser gathers each Value into the Restrictions array.
 */
using System.Xml.Serialization;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition.Xml
{
    public class RestrictionXml
    {
        [XmlAttribute]
        public string Value { get; set; } 
    }
}
