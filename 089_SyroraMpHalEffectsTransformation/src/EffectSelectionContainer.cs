/*
 * Bundles the effect selections for a transformation with the HIID properties that give their
 * context; GetFactoryEffectsConfiguration returns it and both Transform calls take it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrora.MpHal.EffectsTransformationEngine
{
    [KnownType(typeof(Dictionary<string, object>))]
    [KnownType(typeof(System.Collections.ObjectModel.ReadOnlyDictionary<string, object>))]
    public class EffectSelectionContainer
    {
        public IReadOnlyDictionary<string, object> HiidProperties { get; set; }

        [DataMember]
        public IEnumerable<EffectSelection> EffectSelections { get; set; }
    }
}
