/*
 * One named option of a parameter, read from the name and value attributes.
 */
using System.Xml.Serialization;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda.Xml;

public class EnumerationValueXmlNode
{
    [XmlAttribute(AttributeName = "name")]
    public string? Name { get; set; }

    [XmlAttribute(AttributeName = "value")]
    public string? Value { get; set; }
}
