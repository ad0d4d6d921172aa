/*
 * One named state of an effect with its selection and content text, returned singly or as a flat
 * list by the engine.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.EffectsTransformationEngine
{
    [DataContract]
    public class EffectStateDefinition
    {
        [DataMember]
        public string EffectName { get; set; }
        [DataMember]
        public string StateName { get; set; }
        [DataMember]
        public string Selection { get; set; }
        [DataMember]
        public string Content { get; set; }
    }
}
