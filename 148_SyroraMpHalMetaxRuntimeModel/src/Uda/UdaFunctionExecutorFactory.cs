namespace Syrora.MpHal.MetaxRuntimeModel.Uda;

/// <summary>
/// Default implementation of the functions executor factory.
/// </summary>
public class UdaFunctionExecutorFactory : IUdaFunctionExecutorFactory
{
    /// <summary>
    /// Create a executor that can execute a function.
    /// </summary>
    /// <param name="workflow">Function to execute.</param>
    /// <param name="context">Context.</param>
    /// <returns>Executor that can execute the function.</returns>
    public IUdaFunctionExecutor Create(IUdaWorkflow workflow, IUdaContext context)
    {
        // Executors made here cannot run FunctionTask steps, because they have no function
        // provider.
        return new UdaFunctionExecutor(workflow, context);
    }

    /// <summary>
    /// Create a executor that can execute a function and call functions.
    /// </summary>
    /// <param name="workflow">Function to execute.</param>
    /// <param name="context">Context.</param>
    /// <param name="functionProvider">Function provider.</param>
    /// <returns>Executor that can execute the function.</returns>
    public IUdaFunctionExecutor Create(IUdaWorkflow workflow, IUdaContext context, IUdaFunctionProvider functionProvider)
    {
        return new UdaFunctionExecutor(workflow, context, functionProvider);
    }
}
