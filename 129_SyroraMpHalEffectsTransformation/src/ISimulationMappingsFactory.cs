/*
 * Declares building SimulationMappings for a hiidProperties dictionary; SimulationMappingsFactory
 * implements it.
 */
namespace Syrora.MpHal.EffectsTransformationEngine;

internal interface ISimulationMappingsFactory
{
    SimulationMappings Create(IReadOnlyDictionary<string, object> hiidProperties);
}
