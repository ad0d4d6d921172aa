/*
 * Wraps an object sequence for data contract serialization; the KnownType attributes let
 * EffectSelection, ChipEffectResult and SimulationEffectResult instances appear in Objects.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Syrora.MpHal.EffectsTransformationEngine
{
    [System.Runtime.Serialization.DataContract]
    [System.Runtime.Serialization.KnownType(typeof(EffectSelection))]
    [System.Runtime.Serialization.KnownType(typeof(ChipEffectResult))]
    [System.Runtime.Serialization.KnownType(typeof(SimulationEffectResult))]
    public class ObjectsContainer
    {
        [System.Runtime.Serialization.DataMember]
        public IEnumerable<object> Objects { get; set; }
    }
}
