/*
 * Effect selection that picks one named state of the effect.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.EffectsTransformationEngine
{
    [DataContract]
    public class EffectSelectionState : EffectSelection
    {
        [DataMember]
        public string State { get; set; }
    }
}
