/*
 * One scope entry, whose Name is matched against "General" and "Program".
 */
using System.Xml.Serialization;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition.Xml
{
    public class ProdRegsScopeXml
    {
        [XmlAttribute]
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
