/*
 * Declares how an EffectCollection is built from a hiidProperties dictionary.
 */
namespace Syrora.MpHal.EffectsTransformationEngine;

internal interface IEffectCollectionFactory
{
    EffectCollection Create(IReadOnlyDictionary<string, object> hiidProperties);
}
