/*
 * Builds function, dataflow or workflow definitions from an XML element and returns the common
 * named base.
 */
using System.Xml.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda
{
    public interface IUdaWorkflowFactory
    {
        IUdaWorkflowBase CreateFunctionWorkflow(XElement node);

        IUdaWorkflowBase CreateDataflowWorkflow(XElement node);

        IUdaWorkflowBase CreateWorkflowWorkFlow(XElement node);
    }
}
