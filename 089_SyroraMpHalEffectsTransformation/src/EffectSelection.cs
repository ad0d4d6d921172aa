/*
 * Base record for one effect chosen within a scope record.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.EffectsTransformationEngine
{
    /// <summary>
    /// The known types let a serializer restore each subclass held behind an EffectSelection
    /// reference.
    /// </summary>
    [DataContract]
    [KnownType(typeof(EffectSelectionState))]
    [KnownType(typeof(EffectSelectionFormula))]
    [KnownType(typeof(EffectSelectionStateFormula))]
    public class EffectSelection
    {
        [DataMember]
        public string EffectName { get; set; }
        [DataMember]
        public string ScopeRecord { get; set; }
    }
}
