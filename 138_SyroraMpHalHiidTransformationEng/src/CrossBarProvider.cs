/*
 * Runs named reader and writer workflows for an interface version and platform target, and returns
 * the executor's output dictionary. ExecuteWriter and ExecuteReader check the info and fetch a
 * workflow collection from their own cache, keyed by version and platform target. They then pass
 * the workflow name to FindFunction, which looks up the workflow, builds a fresh context and wraps
 * both in an executor. Reader and writer collections are cached separately, so loading one never
 * fills the other.
 */
using System;
using System.Collections.Generic;
using Syrora.MpHal.HearingInstrumentCore.Caching;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel.Uda;

namespace Syrora.MpHal.HiidTransformationEngine
{
    internal class CrossBarProvider : ICrossBarProvider
    {
        /// <summary>
        /// Both caches use version plus platform target UID as the key, and readers and writers for
        /// the same key are loaded and held independently.
        /// </summary>
        private readonly ConcurrentCache<HiidMapKey, IUdaWorkflowCollection> hiidReaders = new (10);
        private readonly ConcurrentCache<HiidMapKey, IUdaWorkflowCollection> hiidWriters = new (10);
        private readonly ILoggerProvider loggingProvider;
        private readonly IUdaHiidExecutorCollectionFactory udaHiidExecutorCollectionFactory;
        private readonly IUdaContextFactory contextFactory;
        private readonly IUdaFunctionExecutorFactory executorFactory;

        public CrossBarProvider(
            IUdaContextFactory contextFactory,
            IUdaHiidExecutorCollectionFactory udaHiidExecutorCollectionFactory,
            IUdaFunctionExecutorFactory executorFactory,
            ILoggerProvider loggerProvider)
        {
            ArgumentNullException.ThrowIfNull(udaHiidExecutorCollectionFactory, nameof(udaHiidExecutorCollectionFactory));
            ArgumentNullException.ThrowIfNull(executorFactory, nameof(executorFactory));
            ArgumentNullException.ThrowIfNull(contextFactory, nameof(contextFactory));

            this.udaHiidExecutorCollectionFactory = udaHiidExecutorCollectionFactory;
            this.executorFactory = executorFactory;
            this.contextFactory = contextFactory;
            // The logger provider is stored as given and later handed to every context that
            // FindFunction creates.
            this.loggingProvider = loggerProvider;
        }

        public IReadOnlyDictionary<string, object> ExecuteWriter(ICrossBarInfo crossBarInfo,
            IReadOnlyDictionary<string, object> crossbarInput)
        {
            ArgumentNullException.ThrowIfNull(crossBarInfo, nameof(crossBarInfo));
            // The version is part of the cache key below, so a missing one is rejected before any
            // lookup is made.
            if (crossBarInfo.HiidVersion == null)
            {
                throw new ArgumentException("HiidVersion cannot be null.", nameof(crossBarInfo));
            }

            // The loader lambda takes version and platform target from the key it receives, so a
            // later call with an equal key can be answered from the cache.
            var workflows = this.hiidWriters.GetValue(
                new HiidMapKey(crossBarInfo.HiidVersion, crossBarInfo.PlatformTargetUid),
                key => this.udaHiidExecutorCollectionFactory.LoadWriters(key.Version, key.EsPlatformTargetUid));

            var function = this.FindFunction(workflows, crossBarInfo.WriterName);
            // A null writer name makes FindFunction return null, and the null-conditional call
            // then returns null without executing anything.
            return function?.Execute(crossbarInput);
        }

        public IReadOnlyDictionary<string, object> ExecuteReader(ICrossBarInfo crossBarInfo,
            IReadOnlyDictionary<string, object> crossbarInput)
        {
            ArgumentNullException.ThrowIfNull(crossBarInfo, nameof(crossBarInfo));
            if (crossBarInfo.HiidVersion == null)
            {
                throw new ArgumentException("HiidVersion cannot be null.", nameof(crossBarInfo));
            }

            var workflows = this.hiidReaders.GetValue(
                new HiidMapKey(crossBarInfo.HiidVersion, crossBarInfo.PlatformTargetUid),
                key => this.udaHiidExecutorCollectionFactory.LoadReaders(key.Version, key.EsPlatformTargetUid));

            var function = this.FindFunction(workflows, crossBarInfo.ReaderName);
            return function?.Execute(crossbarInput);
        }

        /// <summary>
        /// Returns null only when no name is given. Otherwise it always asks the factory for an
        /// executor, even when the collection or the looked-up workflow is null, and it makes a new
        /// context named after the workflow on each call.
        /// </summary>
        private IUdaFunctionExecutor FindFunction(IUdaWorkflowCollection udaWorkflowCollection,
            string workflowName)
        {
            if (workflowName == null)
            {
                return null;
            }

            var udaWorkflow = udaWorkflowCollection?.GetWorkflow(workflowName);
            var uudaContext = this.contextFactory.Create(workflowName, this.loggingProvider);
            var executor = this.executorFactory.Create(udaWorkflow, uudaContext);
            return executor;
        }

    }
}
