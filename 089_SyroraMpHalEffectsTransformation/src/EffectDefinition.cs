/*
 * Describes one effect as returned by GetEffect and GetEffects, grouping its scope and category
 * with all of its state definitions.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrora.MpHal.EffectsTransformationEngine
{
    [DataContract]
    public class EffectDefinition
    {
        [DataMember]
        public string EffectName { get; set; }
        [DataMember]
        public string Scope { get; set; }
        [DataMember]
        public string Category { get; set; }
        [DataMember]
        public IEnumerable<EffectStateDefinition> States { get; set; }
    }
}
