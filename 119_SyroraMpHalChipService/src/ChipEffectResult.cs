using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Value is typed object, so the array shapes it may hold are declared as known types; other
    /// array types cannot pass through DataContractSerializer. Enums arrive here as int, unlike
    /// ChipParameter where they are text.
    /// </summary>
    [DataContract]
    [KnownType(typeof(int[]))]
    [KnownType(typeof(int[][]))]
    [KnownType(typeof(double[]))]
    [KnownType(typeof(double[][]))]
    public class ChipEffectResult
    {
        /// <summary> Name of effect in DD </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary> The region the effect belongs to in DD </summary>
        [DataMember]
        public string Region { get; set; }

        /// <summary> The scope the effect belongs to in DD </summary>
        [DataMember]
        public string Scope { get; set; }

        /// <summary> The scopeRecord that the scope contains in DD, if existing </summary>
        [DataMember]
        public string ScopeRecord { get; set; }

        /// <summary> The type of the parameter (e.g. a LogSpectrum) </summary>
        [DataMember]
        public string ParameterType { get; set; }

        /// <summary>
        /// The Raw Value of the effect (no unit-conversion taking place).
        /// When values are arrays, Values will be one of the following: 
        ///  int[] double[] int[][] double[][]
        /// An enum value will be returned as an int.
        /// </summary>
        [DataMember]
        public object Value { get; set; }
    }
}
