/*
 * Creates SimulationMappings from the model provider's effects mappings and caches one instance
 * per hiidProperties. Keys are matched by EffectCollectionHiidEqualityComparer, so later calls
 * with equal properties reuse the stored mappings.
 */
using System.Collections.Concurrent;
using System.Xml.Linq;
using Syrora.MpHal.HardwareAbstractionInterfaces;

namespace Syrora.MpHal.EffectsTransformationEngine;
internal class SimulationMappingsFactory : ISimulationMappingsFactory
{
    private readonly ITransformationModelProvider transformationModelProvider;
    /// <summary>
    /// The cache belongs to this instance and lives only as long as the factory does.
    /// </summary>
    private readonly ConcurrentDictionary<IReadOnlyDictionary<string, object>, SimulationMappings> simulationCollectionsCache = new ConcurrentDictionary<IReadOnlyDictionary<string, object>, SimulationMappings>(new EffectCollectionHiidEqualityComparer());

    public SimulationMappingsFactory(ITransformationModelProvider transformationModelProvider)
    {
        this.transformationModelProvider = transformationModelProvider;
    }

    public SimulationMappings Create(IReadOnlyDictionary<string, object> hiidProperties)
    {
        // Under concurrent first calls GetOrAdd may run the factory lambda more than once, but
        // every caller receives the single stored instance.
        return simulationCollectionsCache.GetOrAdd(hiidProperties, _ =>
        {
            var simulationMappings = new SimulationMappings();
            var configuration = new XDocument(transformationModelProvider.GetFdsmEffectsMappings(hiidProperties));
            simulationMappings.Load(configuration);
            return simulationMappings;
        });
    }
}
