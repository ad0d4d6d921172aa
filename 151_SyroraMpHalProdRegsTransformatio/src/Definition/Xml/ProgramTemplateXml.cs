/*
 * One template inside a group, of which only Name is read.
 */
using System.Xml.Serialization;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition.Xml
{
    public class ProgramTemplateXml
    {
        [XmlAttribute]
        public string Name { get; set; }
    }
}
