/*
 * Shared XML mapping for input, output and local parameters: a slot name, value kind, value and
 * default come from attributes, plus a list of enumeration options from child elements.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda.Xml;

public class UdaParameterXmlNode
{
    public UdaParameterXmlNode()
    {
        Enumerations = new Collection<EnumerationValueXmlNode>();
    }

    [XmlAttribute(AttributeName = "slotName")]
    public string? Name { get; set; }

    [XmlAttribute(AttributeName = "valueType")]
    public KindType Kind { get; set; }

    [XmlAttribute(AttributeName = "value")]
    public string? Value { get; set; }

    [XmlAttribute(AttributeName = "defaultValue")]
    public string? DefaultValue { get; set; }

    [XmlElement(ElementName = "enumeration")]
    public Collection<EnumerationValueXmlNode> Enumerations { get; set; }
}
