/*
 * Creates one EffectCollection per hardware platform key and caches it. Each collection is loaded
 * from the interface and transformations XML that the injected provider returns for the given HIID
 * properties. Keys are compared with HardwarePlatformKeyComparer, so different property
 * dictionaries that the comparer judges equal share one collection.
 */
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HearingInstrumentCore.Caching;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Syrora.MpHal.EffectsTransformationEngine
{
    internal class EffectCollectionFactory : IEffectCollectionFactory
    {
        // ITransformationModelProvider from injected from the referenced DEC, which is platform specific.
        private readonly ITransformationModelProvider transformationModelProvider;

        private readonly ConcurrentDictionary<IReadOnlyDictionary<string, object>, Lazy<EffectCollection>> effectCollectionsCache = new ConcurrentDictionary<IReadOnlyDictionary<string, object>, Lazy<EffectCollection>>(new HardwarePlatformKeyComparer());

        public EffectCollectionFactory(ITransformationModelProvider transformationModelProvider)
        {
            this.transformationModelProvider = transformationModelProvider;
        }


        public EffectCollection Create(IReadOnlyDictionary<string, object> hiidProperties)
        {
            // GetOrAdd may run its factory more than once when threads race, but only the stored
            // Lazy's Value is used. Lazy's default mode runs the builder once, and a load that
            // throws is cached, so the same exception is thrown again on later calls.
            var  lazy  = effectCollectionsCache.GetOrAdd(hiidProperties, _ => new Lazy<EffectCollection>(() =>
            {

                var effectCollection = new EffectCollection();
                var effectInterface = new XDocument(transformationModelProvider.GetEffectsInterface(hiidProperties));
                var effectsTransformations = new XDocument(transformationModelProvider.GetEffectsTransformations(hiidProperties));
                effectCollection.Load(effectInterface, effectsTransformations);
                return effectCollection;
            }));
     
            return lazy.Value;
        }
    }
}
