/*
 * Effect selection with both a named state and formula parameters; it derives from EffectSelection
 * directly, so it repeats both members rather than inheriting them.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrora.MpHal.EffectsTransformationEngine
{
    [DataContract]
    [KnownType(typeof(int[]))]
    [KnownType(typeof(double[]))]
    [KnownType(typeof(byte[]))]
    [KnownType(typeof(int[][]))]
    [KnownType(typeof(double[][]))]
    public class EffectSelectionStateFormula : EffectSelection
    {
        [DataMember]
        public string State { get; set; }
        [DataMember]
        public IDictionary<string, object> Parameters { get; set; }
    }
}
