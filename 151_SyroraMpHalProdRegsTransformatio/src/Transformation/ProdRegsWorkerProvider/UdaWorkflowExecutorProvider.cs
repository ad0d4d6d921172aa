/*
 * Resolves a function link of the form 'Prefix.Worker' to a UDA workflow executor. The prefix
 * picks one of two caches, one for ProdRegs workers and one for hardware transformation workers,
 * each keyed by the hiid property dictionary. On a cache miss, every worker XML element the model
 * provider returns for those properties is built into a workflow and wrapped in an executor, keyed
 * by workflow name. The worker part of the link then selects one executor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HearingInstrumentCore.Caching;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel.Uda;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.ProdRegsWorkerProvider
{
    /// <summary>
    /// Provide all ProdRegs and hardware transformation workers defined in the transformation model
    /// as UdaWorkflowExecutor.
    /// </summary>
    internal class UdaWorkflowExecutorProvider : IFunctionExecutorProvider
    {
        private readonly ITransformationModelProvider transformationModelProvider;
        private readonly IUdaWorkflowFactory workflowFactory;
        private readonly IUdaFunctionExecutorFactory functionExecutorFactory;
        private readonly IUdaContextFactory contextFactory;
        private readonly ILoggerProvider loggerProvider;

        /// <summary>
        /// Format name this provider serves; it also appears in the not-found error.
        /// </summary>
        public string FunctionFormat { get { return "uda"; } }

        /// <summary>
        /// Both caches are created with capacity 5 and compare their dictionary keys with
        /// GenericModelKeyComparer.
        /// </summary>
        private readonly ConcurrentCache<IReadOnlyDictionary<string, object>, IReadOnlyDictionary<string, IFunctionExecutor>> prodRegsUdaExecutorCache = new ConcurrentCache<IReadOnlyDictionary<string, object>, IReadOnlyDictionary<string, IFunctionExecutor>>(capacity: 5, new GenericModelKeyComparer());
        private readonly ConcurrentCache<IReadOnlyDictionary<string, object>, IReadOnlyDictionary<string, IFunctionExecutor>> hwUdaExecutorCache = new ConcurrentCache<IReadOnlyDictionary<string, object>, IReadOnlyDictionary<string, IFunctionExecutor>>(capacity: 5, new GenericModelKeyComparer());

        public UdaWorkflowExecutorProvider(IUdaWorkflowFactory workflowFactory, IUdaFunctionExecutorFactory functionExecutorFactory, IUdaContextFactory contextFactory, ITransformationModelProvider transformationModelProvider, ILoggerProvider loggerProvider)
        {
            this.transformationModelProvider = transformationModelProvider ?? throw new ArgumentNullException(nameof(transformationModelProvider));
            this.workflowFactory = workflowFactory ?? throw new ArgumentNullException(nameof(workflowFactory));
            this.functionExecutorFactory = functionExecutorFactory ?? throw new ArgumentNullException(nameof(functionExecutorFactory));
            this.contextFactory = contextFactory ?? throw new ArgumentNullException(nameof(contextFactory));
            // Not null-checked; it is passed on to each executor as given.
            this.loggerProvider = loggerProvider;
        }

        public IFunctionExecutor GetFunctionExecutor(IReadOnlyDictionary<string, object> hiidProperties, string functionLink)
        {
            // 'ProdRegsFunctions.Boost' passes, while a null link, 'Boost' or 'A.B.C' fails the
            // two-part check.
            var parts = functionLink?.Split('.');
            if (parts?.Length != 2) { throw new ArgumentException($"'{functionLink}' must consist of 2 parts split by a '.'", nameof(functionLink)); }
            var typeName = parts[0];
            var workerName = parts[1];

            IReadOnlyDictionary<string, IFunctionExecutor> currentDictionary;
            switch(typeName)
            {
                case "ProdRegsFunctions":
                    // The lambda builds the whole executor dictionary for these properties, not
                    // just the requested worker.
                    currentDictionary = this.prodRegsUdaExecutorCache.GetValue(hiidProperties, (hiid => this.CreateProdRegsUdaExecutors(hiid)));
                    break;
                case "HwTransformationFunctions":
                    currentDictionary = this.hwUdaExecutorCache.GetValue(hiidProperties, (hiid => this.CreateHwTransformationUdaExecutors(hiid)));
                    break;
                default:
                    throw new ArgumentException($"{typeName} is not a valid function name prefix", nameof(functionLink));
            }
            IFunctionExecutor workerExecutor = null;
            // A null dictionary, from a model provider that returned no workers, fails here with
            // the same message as an unknown worker.
            if (currentDictionary?.TryGetValue(workerName, out workerExecutor) != true)
            {
                throw new ArgumentException($"Couldn't find the ProdRegsFunction named '{workerName}' of format '{this.FunctionFormat}'", nameof(functionLink));
            }
            return workerExecutor;
        }


        private IReadOnlyDictionary<string, IFunctionExecutor> CreateProdRegsUdaExecutors(IReadOnlyDictionary<string, object> hiidProperties)
        {
            var workerUdas = this.transformationModelProvider.GetProdRegsWorkers(hiidProperties);
            // Two workflows with the same name make ToDictionary throw; the as-cast hands null to
            // the executor for a workflow that is not an IUdaWorkflow.
            var udaWorkers = workerUdas?
                .Select(this.CreateWorkflowWorkFlow)
                .ToDictionary(
                    workflow => workflow.Name,
                    workflow => this.CreateWorkerExecutor(workflow as IUdaWorkflow));

            return udaWorkers;
        }

        /// <summary>
        /// Same as the ProdRegs path except for which worker set the model provider supplies.
        /// </summary>
        private IReadOnlyDictionary<string, IFunctionExecutor> CreateHwTransformationUdaExecutors(IReadOnlyDictionary<string, object> hiidProperties)
        {
            var workerUdas = this.transformationModelProvider.GetHwTransformationWorkers(hiidProperties);
            var udaWorkers = workerUdas?
                .Select(this.CreateWorkflowWorkFlow)
                .ToDictionary(
                    workflow => workflow.Name,
                    workflow => this.CreateWorkerExecutor(workflow as IUdaWorkflow));

            return udaWorkers;
        }

        private IUdaWorkflowBase CreateWorkflowWorkFlow(XElement workerUda)
        {
            try
            {
                // Any factory failure is rewrapped as an ArgumentException naming the element,
                // with the original kept as the inner exception.
                return this.workflowFactory.CreateWorkflowWorkFlow(workerUda);
            }
            catch (Exception exception)
            {
                // Null-conditional reads stop a null element or a missing name attribute from
                // throwing inside the handler; the name then shows as empty.
                var udaName = workerUda?.Attribute("name")?.Value;
                throw new ArgumentException($"Unable to create UDA function workflow for element with name '{udaName}'", innerException: exception);
            }
        }

        private IFunctionExecutor CreateWorkerExecutor(IUdaWorkflow workflow)
        {
            // Called once per worker each time an executor dictionary is built.
            return new UdaWorkflowExecutor(workflow, this.functionExecutorFactory, this.contextFactory, this.loggerProvider);
        }
    }
}
