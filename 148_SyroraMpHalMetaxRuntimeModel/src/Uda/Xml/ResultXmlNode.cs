/*
 * Result element pairing an outlet name with a target slot, both read from attributes.
 */
using System.Xml.Serialization;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda.Xml;

public class ResultXmlNode
{
    [XmlAttribute(AttributeName = "targetSlot")]
    public string? Target { get; set; }

    [XmlAttribute(AttributeName = "outlet")]
    public string? Name { get; set; }
}
