/*
 * Runs named helper functions for a hiid property dictionary. Helper workflow collections are
 * cached per property dictionary, and HardwarePlatformKeyComparer decides which dictionaries share
 * an entry. Each call looks up the workflow by UdaFunctionName in the cached collection and
 * creates a fresh context and executor for it. The executor then runs synchronously on the
 * caller's input.
 */
using Syrora.MpHal.HearingInstrumentCore.Caching;
using Syrora.MpHal.MetaxRuntimeModel.Uda;
using Syrora.MpHal.LoggingInterface;
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.WorkflowProcessor.Uda.HelperProvider;

internal class UdaHelperProvider : IUdaHelperProvider
{
    private readonly IUdaHelperCollectionFactory udaHelperCollectionFactory;
    private readonly IUdaFunctionExecutorFactory executorFactory;
    private readonly IUdaContextFactory contextFactory;
    private readonly ILoggerProvider loggingProvider;
    private readonly ConcurrentCache<IReadOnlyDictionary<string, object>, IUdaWorkflowCollection> helpers = new(10, new HardwarePlatformKeyComparer());

    public UdaHelperProvider(IUdaContextFactory contextFactory, IUdaHelperCollectionFactory udaHelperCollectionFactory, IUdaFunctionExecutorFactory executorFactory, ILoggerProvider loggerProvider)
    {
        this.udaHelperCollectionFactory = udaHelperCollectionFactory ?? throw new ArgumentNullException(nameof(udaHelperCollectionFactory));
        this.contextFactory = contextFactory ?? throw new ArgumentNullException(nameof(contextFactory));
        this.executorFactory = executorFactory ?? throw new ArgumentNullException(nameof(executorFactory));
        // The logger provider is stored as given, including null, and passed on to every context
        // created.
        this.loggingProvider = loggerProvider;
    }

    public IReadOnlyDictionary<string, object> ExecuteFunction(UdaFunctionInfo functionInfo, IReadOnlyDictionary<string, object> input)
    {
        // This check sits outside the try block, so a null functionInfo surfaces as
        // ArgumentNullException rather than being wrapped.
        ArgumentNullException.ThrowIfNull(functionInfo, nameof(functionInfo));
        try
        {
            var executor = FindUdaFunction(functionInfo);
            // A missing function name or helper workflow yields a null executor, and the method
            // then returns null instead of throwing.
            return executor?.Execute(input);
        }
        catch (Exception e)
        {
            // Any failure in the lookup or the execution is rethrown with the function's Name,
            // keeping the original as the inner exception.
            throw new InvalidOperationException($"'{functionInfo.Name}' threw an exception", e);
        }
    }

    private IUdaFunctionExecutor FindUdaFunction(UdaFunctionInfo functionInfo)
    {
        if (functionInfo?.UdaFunctionName == null)
        {
            return null;
        }

        // The factory runs only for a key the cache does not yet hold, and later calls with an
        // equal property dictionary reuse that collection.
        var helperCollection = helpers.GetValue(functionInfo.HiidProperties, _ => udaHelperCollectionFactory?.LoadFunctions(functionInfo.HiidProperties));
        var helperWorkflow = helperCollection?.GetWorkflow(functionInfo.UdaFunctionName);
        if (helperWorkflow == null)
        {
            return null;
        }

        // The context and executor are built per call and are never cached, so no state carries
        // over between executions.
        var context = contextFactory.Create(helperWorkflow.Name, loggingProvider);
        var executorUdaFunctionExecutor = executorFactory.Create(helperWorkflow, context);
        return executorUdaFunctionExecutor;
    }
}
