/*
 * Effect selection that carries formula input parameters but no state.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrora.MpHal.EffectsTransformationEngine
{
    /// <summary>
    /// Parameter values are typed object, so their possible array types are listed as known types.
    /// </summary>
    [DataContract]
    [KnownType(typeof(int[]))]
    [KnownType(typeof(double[]))]
    [KnownType(typeof(byte[]))]
    [KnownType(typeof(int[][]))]
    [KnownType(typeof(double[][]))]
    public class EffectSelectionFormula : EffectSelection
    {
        [DataMember]
        public IDictionary<string, object> Parameters { get; set; }
    }
}
