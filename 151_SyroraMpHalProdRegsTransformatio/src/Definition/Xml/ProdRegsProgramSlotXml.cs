/*
 * One program slot, of which the parser keeps only the Name.
 */
using System.Xml.Serialization;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition.Xml
{
    public class ProdRegsProgramSlotXml
    {
        [XmlAttribute]
        public string Name { get; set; }
    }

}
