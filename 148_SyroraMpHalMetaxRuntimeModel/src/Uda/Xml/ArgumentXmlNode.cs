/*
 * XML mapping for a step argument; attributes supply its inlet name, action, source slot, kind and
 * value, and child argument elements nest recursively.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda.Xml;

public class ArgumentXmlNode
{
    public ArgumentXmlNode()
    {
        // Empty by default, so Arguments is non-null when no child arguments appear.
        Arguments = new Collection<ArgumentXmlNode>();
    }

    [XmlAttribute(AttributeName = "inlet")]
    public string? Name { get; set; }

    [XmlAttribute(AttributeName = "action")]
    public string? Action { get; set; }

    [XmlAttribute(AttributeName = "sourceSlot")]
    public string? Source { get; set; }

    [XmlAttribute(AttributeName = "valueType")]
    public KindType Kind { get; set; }

    [XmlAttribute(AttributeName = "value")]
    public string? Value { get; set; }

    [XmlElement(ElementName = "argument")]
    public Collection<ArgumentXmlNode> Arguments { get; set; }
}
