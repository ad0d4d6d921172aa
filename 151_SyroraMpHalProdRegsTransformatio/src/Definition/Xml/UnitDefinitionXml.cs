/*
 * One unit with its properties. Units are grouped by ProdRegsScope, which must name an existing
 * scope, or the lookup throws KeyNotFoundException.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition.Xml
{
    public class UnitDefinitionXml
    {
        public UnitDefinitionXml()
        {
            this.Properties = new Collection<PropertyXml>();
        }

        [XmlAttribute]        
        public string Name { get; set; }

        [XmlAttribute]        
        public string ProdRegsScope { get; set; }

        public string Description { get; set; }

        [XmlArrayItem(ElementName = "Property")]
        public Collection<PropertyXml> Properties { get; private set; }
    }
}
