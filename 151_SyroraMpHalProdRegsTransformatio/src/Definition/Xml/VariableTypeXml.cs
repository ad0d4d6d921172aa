/*
 * Declares one supported type name. A duplicate makes ToDictionary throw.
 */
using System.Xml.Serialization;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition.Xml
{
    public class VariableTypeXml
    {
        [XmlAttribute]
        public string Type { get; set; }
    }
}
