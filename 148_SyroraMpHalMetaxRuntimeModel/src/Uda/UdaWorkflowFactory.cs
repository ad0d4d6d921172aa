/*
 * Turns an XML element into a workflow object in two passes. First, an XmlSerializer for the
 * function, dataflow or workflow root type maps the element onto the XML node classes. Then a
 * serializer built with a workflow builder factory converts that tree into the runtime workflow.
 * The three public methods differ only in which root type and serializer they pass.
 */
using Syrora.MpHal.MetaxRuntimeModel.Uda.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda;
internal class UdaWorkflowFactory : IUdaWorkflowFactory
{
    /// <summary>
    /// Each serializer is built once per root type and reused by every call.
    /// </summary>
    private static readonly XmlSerializer functionXmlSerializer = new(typeof(FunctionXmlRoot));
    private static readonly XmlSerializer dataflowXmlSerializer = new(typeof(DataflowXmlRoot));
    private static readonly XmlSerializer workflowXmlSerializer = new(typeof(WorkflowXmlRoot));
    public IUdaWorkflowBase CreateWorkflowWorkFlow(XElement udaXml)
    {
        var udaWorkflow = GetWorkflow<WorkflowXmlRoot>(udaXml, workflowXmlSerializer);
        return udaWorkflow;
    }

    public IUdaWorkflowBase CreateFunctionWorkflow(XElement udaXml)
    {
        var udaWorkflow = GetWorkflow<FunctionXmlRoot>(udaXml, functionXmlSerializer);
        return udaWorkflow;
    }

    public IUdaWorkflowBase CreateDataflowWorkflow(XElement udaXml)
    {
        var udaWorkflow = GetWorkflow<DataflowXmlRoot>(udaXml, dataflowXmlSerializer);
        return udaWorkflow;
    }

    private static IUdaWorkflowBase GetWorkflow<T>(XElement udaXml, XmlSerializer udaXmlserializer)
        where T : UdaXmlRoot
    {
        ArgumentNullException.ThrowIfNull(udaXml);

        var builderFactory = new UdaWorkflowBuilderFactory();

        var xmlRoot = (T)udaXmlserializer.Deserialize(udaXml.CreateReader())!;

        var udaSerializer = new UdaSerializer<IUdaWorkflowBase>(builderFactory);

        var workflow = udaSerializer.Deserialize(xmlRoot);

        return workflow;
    }
}
