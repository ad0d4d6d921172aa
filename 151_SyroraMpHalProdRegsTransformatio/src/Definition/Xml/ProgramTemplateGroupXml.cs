/*
 * One program template group, which the parser reduces to template names and unit links.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition.Xml
{
    public class ProgramTemplateGroupXml
    {
        /// <summary>
        /// Both collections start empty, so a group without ProgramTemplates or Units elements
        /// yields empty arrays instead of a null reference.
        /// </summary>
        public ProgramTemplateGroupXml()
        {
            this.ProgramTemplates = new Collection<ProgramTemplateXml>();
            this.Units = new Collection<UnitXml>();
        }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlArray(Namespace = "")]
        [XmlArrayItem("ProgramTemplate", Namespace = "")]
        public Collection<ProgramTemplateXml> ProgramTemplates { get; private set; }


        [XmlArray(Namespace = "")]
        [XmlArrayItem("Unit", Namespace = "")]
        
        public Collection<UnitXml> Units { get; private set; }
    }
}
