/*
 * Common content of the function, dataflow and workflow roots: name, first step name and dialect
 * attributes, and the input, output, local and step lists.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda.Xml;

public class UdaXmlRoot
{
    /// <summary>
    /// The lists start empty, so a missing section reads as an empty collection.
    /// </summary>
    public UdaXmlRoot()
    {
        Inputs = new Collection<InputXmlNode>();
        Outputs = new Collection<OutputXmlNode>();
        Locals = new Collection<LocalXmlNode>();
        Steps = new Collection<StepXmlNode>();
    }

    [XmlAttribute(AttributeName = "name")]
    public string? Name { get; set; }

    [XmlAttribute(AttributeName = "firstStep")]
    public string? FirstStep { get; set; }

    [XmlAttribute(AttributeName = "dialect")]
    public DialectMode Dialect { get; set; }

    /// <summary>
    /// The empty Namespace means these child elements are read unqualified, not in the root
    /// element's namespace.
    /// </summary>
    [XmlElement(ElementName = "input", Namespace = "")]
    public Collection<InputXmlNode> Inputs { get; set; }

    [XmlElement(ElementName = "output", Namespace = "")]
    public Collection<OutputXmlNode> Outputs { get; set; }

    [XmlElement(ElementName = "local", Namespace = "")]
    public Collection<LocalXmlNode> Locals { get; set; }

    [XmlElement(ElementName = "step", Namespace = "")]
    public Collection<StepXmlNode> Steps { get; set; }
}
