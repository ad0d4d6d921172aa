/*
 * Runs a UDA workflow as a function. Each ExecuteFunction call creates a context named after the
 * workflow, builds an executor for the workflow with that context, and returns the executor's
 * output for the given inputs.
 */
using System;
using System.Collections.Generic;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel.Uda;
using Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.ProdRegsWorkerProvider;

internal class UdaWorkflowExecutor : IFunctionExecutor
{
    private readonly IUdaFunctionExecutorFactory functionExecutorFactory;
    private readonly IUdaContextFactory contextFactory;
    private readonly ILoggerProvider loggingProvider;
    private readonly IUdaWorkflow workflow;

    public UdaWorkflowExecutor(IUdaWorkflow workflow, IUdaFunctionExecutorFactory functionExecutorFactory, IUdaContextFactory contextFactory, ILoggerProvider loggerProvider)
    {
        this.workflow = workflow;
        this.functionExecutorFactory = functionExecutorFactory ?? throw new ArgumentNullException(nameof(functionExecutorFactory));
        this.contextFactory = contextFactory ?? throw new ArgumentNullException(nameof(contextFactory));
        loggingProvider = loggerProvider;
    }

    /// <inheritdoc />
    public IReadOnlyDictionary<string, object> ExecuteFunction(IReadOnlyDictionary<string, object> inputValues)
    {
        // Context and executor are created on every call, so no execution state is shared between
        // calls. The logger provider is handed to the context.
        var executor = functionExecutorFactory.Create(workflow, contextFactory.Create(workflow.Name, loggingProvider));

        return executor.Execute(inputValues);
    }
}
