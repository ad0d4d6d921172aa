/*
 * Every class here is plain data filled by XmlSerializer from attributes and child elements. Only
 * the root element is qualified with the vendor namespace; each wrapper array and item is declared
 * with an empty namespace, so the serializer matches them as unqualified children. Each
 * XmlArray/XmlArrayItem pair maps one wrapper element to an array holding one object per named
 * child, and each XmlAttribute property takes the XML attribute of the same name.
 */
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TransformationEngine
{
    // The ProdRegsMap document (the ProdRegs definitions of an instrument's configuration), in the
    // shape the XML serializer reads it: units with their scope and typed properties, and the program
    // template groups with the units each template holds. Elements the facade does not read are skipped.

    [XmlRoot("ProdRegsMap", Namespace = "http://www.hearing-vendor.example/Impact")]
    public class ProdRegsMap
    {
        /// <summary>
        /// Kept as the raw attribute string; nothing here parses or checks it.
        /// </summary>
        [XmlAttribute]
        public string Version { get; set; }

        [XmlElement(Namespace = "")]
        public ProdRegsMapConfigurationMetadata ConfigurationMetadata { get; set; }

        /// <summary>
        /// The Units wrapper element; each Unit child becomes one UnitsUnit, in document order.
        /// </summary>
        [XmlArray(Namespace = "")]
        [XmlArrayItem("Unit", Namespace = "")]
        public UnitsUnit[] Units { get; set; }

        [XmlArray(Namespace = "")]
        [XmlArrayItem("ProgramTemplateGroup", Namespace = "")]
        public ProgramTemplateGroupsProgramTemplateGroup[] ProgramTemplateGroups { get; set; }
    }

    public class ProdRegsMapConfigurationMetadata
    {
        [XmlAttribute]
        public string Version { get; set; }
    }

    public class UnitsUnit
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string ProdRegsScope { get; set; }

        [XmlArray(Namespace = "")]
        [XmlArrayItem("Property", Namespace = "")]
        public UnitsUnitProperty[] Properties { get; set; }
    }

    public class UnitsUnitProperty
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Type { get; set; }

        /// <summary>
        /// Numeric attributes are parsed by the serializer in XML number format, not the current
        /// culture; text that is not a number fails deserialization, and a missing attribute leaves
        /// the default 0.
        /// </summary>
        [XmlAttribute]
        public double MinValue { get; set; }

        [XmlAttribute]
        public double MaxValue { get; set; }

        [XmlAttribute]
        public int Precision { get; set; }

        /// <summary>
        /// Int attribute, so a fractional or non-numeric value in the document fails
        /// deserialization.
        /// </summary>
        [XmlAttribute]
        public int MaxBytes { get; set; }

        /// <summary>
        /// Restriction items carry only a Value string, so the allowed values of a property are
        /// plain strings.
        /// </summary>
        [XmlArray(Namespace = "")]
        [XmlArrayItem("Restriction", Namespace = "")]
        public UnitsUnitPropertyRestriction[] Restrictions { get; set; }
    }

    public class UnitsUnitPropertyRestriction
    {
        [XmlAttribute]
        public string Value { get; set; }
    }

    public class ProgramTemplateGroupsProgramTemplateGroup
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlArray(Namespace = "")]
        [XmlArrayItem("ProgramTemplate", Namespace = "")]
        public ProgramTemplateGroupsProgramTemplateGroupProgramTemplate[] ProgramTemplates { get; set; }

        /// <summary>
        /// Units inside a group carry only a Link attribute, unlike UnitsUnit, which holds name,
        /// scope and properties.
        /// </summary>
        [XmlArray(Namespace = "")]
        [XmlArrayItem("Unit", Namespace = "")]
        public ProgramTemplateGroupsProgramTemplateGroupUnit[] Units { get; set; }
    }

    public class ProgramTemplateGroupsProgramTemplateGroupProgramTemplate
    {
        [XmlAttribute]
        public string Name { get; set; }
    }

    public class ProgramTemplateGroupsProgramTemplateGroupUnit
    {
        [XmlAttribute]
        public string Link { get; set; }
    }
}
