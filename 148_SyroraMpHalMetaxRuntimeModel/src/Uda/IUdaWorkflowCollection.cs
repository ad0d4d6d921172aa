/*
 * Returns the workflow registered under a given name.
 */
using Syrora.MpHal.MetaxRuntimeModel.Exceptions;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda
{
    public interface IUdaWorkflowCollection
    {
        IUdaWorkflow GetWorkflow(string name);
    }
}
