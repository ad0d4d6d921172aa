/*
 * Creates a function executor for a workflow and context, optionally with a function provider.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.Uda
{
    public interface IUdaFunctionExecutorFactory
    {
        IUdaFunctionExecutor Create(IUdaWorkflow workflow, IUdaContext context);
        IUdaFunctionExecutor Create(IUdaWorkflow workflow, IUdaContext context, IUdaFunctionProvider functionProvider);
    }
}
