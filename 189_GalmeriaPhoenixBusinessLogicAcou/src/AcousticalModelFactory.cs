/*
 * Builds acoustical models on request and keeps them in a bounded cache keyed by environment,
 * patient data and frequencies. CreateModel forms the key and asks the cache, which on a miss
 * calls CreateAcousticalModel. That method gets a fresh configurable model from the injected
 * factory, initializes it with the key, and wraps it in a GenericAcousticalModel. Because the
 * export is not a singleton, each composed instance owns a separate cache.
 */
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using Syrora.AudiologyService;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.BusinessLogic.GenericCache;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    using static LoggingExtension;
    [Export(typeof(AcousticalModelFactory), IsSingleton = false)]
    internal class AcousticalModelFactory : ILoggable
    {
        private const string SensorName = nameof(AcousticalModelFactory);
        private readonly ConcreteAcousticalModelConfigurableFactory acousticalModelFactory;
        private readonly Lazy<ILogging<AcousticalModelFactory>> logging;

        /// <summary>
        /// Logging is optional at construction, so this yields null when no logger was supplied.
        /// </summary>
        public ILogging Logging => logging?.Value;

        private readonly GenericCache<AcousticalModelCacheKey, IAcousticalModel, DateTime> acousticalModelCache;

        [ImportingConstructor]
        internal AcousticalModelFactory(ConcreteAcousticalModelConfigurableFactory acousticalModelFactory,
            [Instance(IsOptional = true)] Lazy<ILogging<AcousticalModelFactory>> logging = null)
        {
            this.acousticalModelFactory = acousticalModelFactory;
            this.logging = logging;
            int cacheSize = 100;
            // The creation callback is CreateAcousticalModel, so a model is built only on a cache
            // miss; the eviction policy receives cacheSize and cacheSize - 1, that is 100 and 99.
            acousticalModelCache =
                GenericCacheFactory.MakeUnsafe<AcousticalModelCacheKey, IAcousticalModel, DateTime>(
                    CreateAcousticalModel, new EvictOldest(cacheSize, cacheSize - 1));
        }

        internal IAcousticalModel CreateModel(SimulationEnvironment env, ClinicalPatientData clinicalPatient, double[] frequencies)
        {
            // The sensor covers both key building and the lookup, so on a miss it also times the
            // full model construction.
            using (this.Log().CreatePerformanceSensor(SensorName, "CreateModel"))
            {
                var key = new AcousticalModelCacheKey(env, clinicalPatient, frequencies);
                // Whether a repeat call reuses a model depends on how AcousticalModelCacheKey
                // compares its environment, patient and frequency values.
                var value = acousticalModelCache.GetOrAdd(key);
                return value.RetrievePayload();
            }
        }

        protected IAcousticalModel CreateAcousticalModel(AcousticalModelCacheKey acousticModelCacheKey)
        {
            var concreteAcousticalModel = acousticalModelFactory.Create();
            // Initialize selects the configuration entry and registers the transfer function
            // providers, and it runs before wrapping so the wrapper receives a prepared model.
            concreteAcousticalModel.Initialize(acousticModelCacheKey);
            var genericAcousticalModel = new GenericAcousticalModel(this.Log().CreateLogger<GenericAcousticalModel>());
            genericAcousticalModel.Initialize(concreteAcousticalModel);
            return genericAcousticalModel;
        }
    }
}
