/*
 * A template group's reference to a unit, of which only Link is kept.
 */
using System.Xml.Serialization;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition.Xml
{
    public class UnitXml
    {
        [XmlAttribute]
        public string Link
        {
            get;
            set;
        }
    }
}
