/*
 * Runs a named effect worker workflow as a function. Each call looks the workflow up by name,
 * builds a new context and executor for it, and executes it with the given input.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel.Uda;

namespace Syrora.MpHal.EffectsTransformationEngine;

/// <summary>
/// Effects workers provider
/// </summary>
internal class EffectsWorkerProvider : IUdaFunctionProvider
{
    private readonly IUdaWorkflowCollection effectWorkers;
    private readonly IUdaFunctionExecutorFactory functionExecutorFactory;
    private readonly IUdaContextFactory contextFactory;
    private readonly ILoggerProvider loggingProvider;

    public EffectsWorkerProvider(
        IUdaWorkflowCollection effectWorkers,
        IUdaFunctionExecutorFactory functionExecutorFactory,
        IUdaContextFactory contextFactory,
        ILoggerProvider loggerProvider)
    {
        this.effectWorkers            = effectWorkers;
        // Only the executor and context factories are required; the workflow collection and logger
        // provider may be null.
        this.functionExecutorFactory  = functionExecutorFactory ?? throw new ArgumentNullException(nameof(functionExecutorFactory));
        this.contextFactory = contextFactory ?? throw new ArgumentNullException(nameof(contextFactory));
        this.loggingProvider = loggerProvider;
    }

    ///<inheritdoc/>
    public IReadOnlyDictionary<string, object> ExecuteFunction(
        string name,
        IReadOnlyDictionary<string, object> input)
    {
        IUdaFunctionExecutor? executor = this.GetWorkflowExecutor(name);
        if (executor == null)
        {
            // An unknown name, or a missing workflow collection, returns null despite the
            // non-nullable return type, so callers must check for it.
            return null!;
        }

        return executor.Execute(input);
    }

    private IUdaFunctionExecutor? GetWorkflowExecutor(string name)
    {
        IUdaWorkflow? workflow = this.effectWorkers?.GetWorkflow(name);
        if (workflow == null)
        {
            return null;
        }

        // Create context
        IUdaContext context = this.contextFactory.Create(workflow.Name, this.loggingProvider);
        IUdaFunctionExecutor executor = this.functionExecutorFactory.Create(workflow, context);
        return executor;
    }
}
