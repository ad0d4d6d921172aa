using System;
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Besides the numeric arrays, Value may also hold string arrays or a Guid, hence the extra
    /// known types.
    /// </summary>
    [DataContract]
    [KnownType(typeof(double[]))]
    [KnownType(typeof(double[][]))]
    [KnownType(typeof(int[]))]
    [KnownType(typeof(int[][]))]
    [KnownType(typeof(string[]))]
    [KnownType(typeof(string[][]))]
    [KnownType(typeof(Guid))]
    public class ChipParameter
    {
        public ChipParameter()
        {
            // Primitive is the default shape; set Format when Value is an array.
            // DataContractSerializer does not run this constructor, so deserialized objects take
            // Format from the data.
            Format = ValueFormat.Primitive;
        }

        /// <summary> Path to the effect in DD </summary>
        [DataMember]
        public string Path { get; set; }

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
        /// An enum value is given as its text value.
        /// </summary>
        [DataMember]
        public object Value { get; set; }

        /// <summary>Number of external dimensions of the parameter (0-2)</summary>
        [DataMember]
        public ValueFormat Format { get; set; }
    }
}
