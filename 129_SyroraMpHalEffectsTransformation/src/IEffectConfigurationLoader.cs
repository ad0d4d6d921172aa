/*
 * Declares selecting the named effects from the factory configuration for hiidProperties.
 */
namespace Syrora.MpHal.EffectsTransformationEngine;

internal interface IEffectConfigurationLoader
{
    EffectSelectionContainer GetFactoryConfigurationEffectSelection(IReadOnlyDictionary<string, object> hiidProperties, params string[] effectNames);
}
