using System.Runtime.Serialization;

namespace Syrora.MpHal.EffectsTransformationEngine
{
    /// <summary>
    /// Defines the value of one chip region for the dataflow.
    /// </summary>
    [DataContract]
    [KnownType(typeof(int[]))]
    [KnownType(typeof(int[][]))]
    [KnownType(typeof(double[]))]
    [KnownType(typeof(double[][]))]
    public class ChipEffectResult
    {
        /// <summary>
        /// The name of the effect resulting in the chip content value, if any. Same naming as synthesis-1-rti/1-constants, e.g. COMMON__FIR_COEFF_0_SPARSITY.
        /// Not used within the Dataflow when generating an item for the HAL-Fetch meta data.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// The chip region containing the value.
        /// </summary>
        [DataMember]
        public string Region { get; set; }

        /// <summary>
        /// The selected scope
        /// </summary>
        [DataMember]
        public string Scope { get; set; }
        /// <summary>
        /// The scope record
        /// </summary>
        [DataMember]
        public string ScopeRecord { get; set; }

        /// <summary>
        /// The chip register type e.g. "int[,]"
        /// </summary>
        [DataMember]
        public string ParameterType { get; set; }

        /// <summary>
        /// The value of the the data
        /// </summary>
        [DataMember]
        public object Value { get; set; }
    }
}
