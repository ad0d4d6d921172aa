/*
 * Executes a named UDA dataflow for the given hiidProperties and returns its output dictionary.
 * The dataflow and worker collections are loaded through IUdaFormulaCollectionFactory once per key
 * and kept in two caches. Each call then builds a new worker provider, context and executor around
 * the cached workflow. An unknown dataflow name yields null, while failures during lookup or
 * execution are wrapped in an InvalidOperationException naming the dataflow.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel.Uda;

namespace Syrora.MpHal.EffectsTransformationEngine;
internal class UdaFormulaProvider : IFormulaProvider
{
    private readonly IUdaFormulaCollectionFactory udaFormulaExecutorCollectionFactory;
    private readonly IUdaContextFactory contextFactory;
    private readonly IUdaFunctionExecutorFactory functionExecutorFactory;
    private readonly ILoggerProvider loggingProvider;

    public UdaFormulaProvider(IUdaFormulaCollectionFactory udaFormulaExecutorCollectionFactory, IUdaContextFactory contextFactory, IUdaFunctionExecutorFactory functionExecutorFactory, ILoggerProvider loggerProvider)
    {
        this.udaFormulaExecutorCollectionFactory = udaFormulaExecutorCollectionFactory ?? throw new ArgumentNullException(nameof(udaFormulaExecutorCollectionFactory));
        this.contextFactory = contextFactory ?? throw new ArgumentNullException(nameof(contextFactory));
        this.functionExecutorFactory = functionExecutorFactory ?? throw new ArgumentNullException(nameof(functionExecutorFactory));
        // The logger provider is not null-checked and is passed as is to every context and worker
        // provider.
        this.loggingProvider = loggerProvider;
    }

    /// <summary>
    /// Both caches have capacity 10 and match hiidProperties keys with HardwarePlatformKeyComparer.
    /// </summary>
    private readonly Syrora.MpHal.HearingInstrumentCore.Caching.ConcurrentCache<IReadOnlyDictionary<string, object>, IUdaWorkflowCollection> effectsDataflows
        = new Syrora.MpHal.HearingInstrumentCore.Caching.ConcurrentCache<IReadOnlyDictionary<string, object>, IUdaWorkflowCollection>(capacity: 10, new Syrora.MpHal.HearingInstrumentCore.Caching.HardwarePlatformKeyComparer());

    private readonly Syrora.MpHal.HearingInstrumentCore.Caching.ConcurrentCache<IReadOnlyDictionary<string, object>, IUdaWorkflowCollection> effectsWorkers
        = new Syrora.MpHal.HearingInstrumentCore.Caching.ConcurrentCache<IReadOnlyDictionary<string, object>, IUdaWorkflowCollection>(capacity: 10, new Syrora.MpHal.HearingInstrumentCore.Caching.HardwarePlatformKeyComparer());

    public IReadOnlyDictionary<string, object>? ExecuteFormula(IReadOnlyDictionary<string, object> hiidProperties, string dataflowName, IReadOnlyDictionary<string, object> formulaInput)
    {
        // Whitespace-only names also throw ArgumentNullException, and because this happens before
        // the try it is not wrapped.
        if (string.IsNullOrWhiteSpace(dataflowName))
        {
            throw new ArgumentNullException(nameof(dataflowName));
        }

        try
        {
            var udaExecutor = FindUdaDataflow(hiidProperties, dataflowName);
            // A null executor from an unknown dataflow name makes the result null without running
            // anything.
            return udaExecutor?.Execute(formulaInput);
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException($"'{dataflowName}' threw an exception", ex);
        }
    }

    private IUdaFunctionExecutor? FindUdaDataflow(IReadOnlyDictionary<string, object> hiidProperties, string dataflowName)
    {
        // Workers are loaded before the dataflow lookup, so a request for an unknown dataflow
        // still loads and caches the workers for those properties.
        var effectsWorkerCollection = effectsWorkers.GetValue(hiidProperties, _ => udaFormulaExecutorCollectionFactory.LoadWorkers(hiidProperties));
        var workerProvider = new EffectsWorkerProvider(effectsWorkerCollection, functionExecutorFactory, contextFactory, loggingProvider);

        var dataflowCollection = effectsDataflows.GetValue(hiidProperties, _ => udaFormulaExecutorCollectionFactory.LoadDataflows(hiidProperties));
        var workflow = dataflowCollection?.GetWorkflow(dataflowName);

        if (workflow is null)
        {
            return null;
        }

        // A context is requested from the context factory on each call, named after the workflow.
        var context = contextFactory.Create(workflow.Name, loggingProvider);

        var udaExecutor = functionExecutorFactory.Create(workflow, context, workerProvider);
        return udaExecutor;
    }
}
