/*
 * XML mapping for one step. Attributes name the step, its action and behavior, and the workflow,
 * function or protocol task it runs. They also give the target and source slots, a literal value
 * with its kind, and the next and point step names. Child elements hold argument, result and
 * nested step lists, so steps can form a tree.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda.Xml;

public class StepXmlNode
{
    /// <summary>
    /// All three lists start empty, so a step without those child elements still has non-null
    /// collections.
    /// </summary>
    public StepXmlNode()
    {
        Arguments = new Collection<ArgumentXmlNode>();
        Steps = new Collection<StepXmlNode>();
        Results = new Collection<ResultXmlNode>();
    }

    [XmlAttribute(AttributeName = "stepName")]
    public string? Name { get; set; }

    [XmlAttribute(AttributeName = "action")]
    public string? Action { get; set; }

    [XmlAttribute(AttributeName = "behavior")]
    public BehaviorKind Behavior { get; set; }

    [XmlAttribute(AttributeName = "workflowTask")]
    public string? WorkflowTask { get; set; }

    [XmlAttribute(AttributeName = "functionTask")]
    public string? FunctionTask { get; set; }

    [XmlAttribute(AttributeName = "protocolTask")]
    public string? ProtocolTask { get; set; }

    [XmlAttribute(AttributeName = "targetSlot")]
    public string? Target { get; set; }

    [XmlAttribute(AttributeName = "nextStep")]
    public string? Next { get; set; }

    [XmlAttribute(AttributeName = "pointStep")]
    public string? Point { get; set; }

    [XmlElement(ElementName = "argument")]
    public Collection<ArgumentXmlNode> Arguments { get; set; }

    [XmlElement(ElementName = "step")]
    public Collection<StepXmlNode> Steps { get; set; }

    [XmlElement(ElementName = "result")]
    public Collection<ResultXmlNode> Results { get; set; }

    [XmlAttribute(AttributeName = "value")]
    public string? Value { get; set; }

    [XmlAttribute(AttributeName = "valueType")]
    public KindType ValueType { get; set; }

    [XmlAttribute(AttributeName = "sourceSlot")]
    public string? Source { get; set; }
}
