/*
 * One value produced by TransformToSimulation, tagged with its effect, scope and scope record.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.EffectsTransformationEngine
{
    /// <summary>
    /// Value is typed object, so the array types it may hold are declared as known types.
    /// </summary>
    [DataContract]
    [KnownType(typeof(int[]))]
    [KnownType(typeof(double[]))]
    [KnownType(typeof(byte[]))]
    [KnownType(typeof(int[][]))]
    [KnownType(typeof(double[][]))]
    public class SimulationEffectResult
    {
        [DataMember]
        public string EffectName { get; set; }
        [DataMember]
        public string Scope { get; set; }
        [DataMember]
        public string ScopeRecord { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public object Value { get; set; }
    }
}
