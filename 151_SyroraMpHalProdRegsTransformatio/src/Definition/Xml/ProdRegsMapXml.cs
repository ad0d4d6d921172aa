/*
 * Root object the XmlSerializer fills from a ProdRegsMap document. The parser reads its
 * collections to build the definition tree: variable types first, then scopes, units, program
 * slots, template groups and program properties.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition.Xml
{
    [XmlRoot(ElementName = "ProdRegsMap", Namespace = "http://www.hearing-vendor.example/Impact")]
    public class ProdRegsMapXml
    {
        /// <summary>
        /// Every collection starts empty and has a private setter, so the serializer adds items
        /// into these instances. An absent element leaves an empty collection instead of null,
        /// which the parser's Select and GroupBy calls need.
        /// </summary>
        public ProdRegsMapXml()
        {
            this.RestrictedVariableTypes = new Collection<VariableTypeXml>();
            this.ProdRegsScopes = new Collection<ProdRegsScopeXml>();
            this.Units = new Collection<UnitDefinitionXml>();
            this.ProdRegsProgramSlots = new Collection<ProdRegsProgramSlotXml>();
            this.ProgramTemplateGroups = new Collection<ProgramTemplateGroupXml>();
            this.ProdRegsProgramProperties = new Collection<PropertyXml>();

        }
        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute]
        public string SchemaVersion { get; set; }

        /// <summary>
        /// An empty Namespace matches these child elements with no namespace, while the root
        /// element itself uses the XmlRoot namespace.
        /// </summary>
        [XmlElement(Namespace = "")]
        public string Description { get; set; }

        /// <summary>
        /// Each Type listed here must be one that CreatePropertyType accepts, or parsing throws.
        /// Every property's Type must also appear here, or the dictionary lookup fails.
        /// </summary>
        [XmlArray(Namespace = "")]
        [XmlArrayItem("VariableType", Namespace = "")]
        public Collection<VariableTypeXml> RestrictedVariableTypes { get; private set; }

        /// <summary>
        /// Each unit's ProdRegsScope must name one of these scopes.
        /// </summary>
        [XmlArray(Namespace = "")]
        [XmlArrayItem("ProdRegsScope", Namespace = "")]
        public Collection<ProdRegsScopeXml> ProdRegsScopes { get; private set; }

        [XmlArray(Namespace = "")]
        [XmlArrayItem("Unit", Namespace = "")]
        public Collection<UnitDefinitionXml> Units { get; private set; }

        [XmlArray(Namespace = "")]
        [XmlArrayItem("ProdRegsProgramSlot", Namespace = "")]
        public Collection<ProdRegsProgramSlotXml> ProdRegsProgramSlots { get; private set; }

        [XmlArray(Namespace = "")]
        [XmlArrayItem("ProgramTemplateGroup", Namespace = "")]

        public Collection<ProgramTemplateGroupXml> ProgramTemplateGroups { get; private set; }

        [XmlArray(Namespace = "")]
        [XmlArrayItem("ProdRegsProgramProperty", Namespace = "")]
        public Collection<PropertyXml> ProdRegsProgramProperties { get; private set; }
    }
}
