/*
 * Pairs a scope with one of its records, as listed by GetScopeSelection.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.EffectsTransformationEngine
{
    [DataContract]
    public class ScopeSelection
    {
        [DataMember]
        public string Scope { get; set; }
        [DataMember]
        public string Record { get; set; }
    }
}
