/*
 * Named probe values carried in a response. Probe holds only the name. ValueProbe<T> adds a typed
 * value, and four closed subclasses fix T to a vector or matrix of doubles or complex numbers.
 * EmptyProbe carries only a name.
 */
using System.Numerics;
using System.Runtime.Serialization;

namespace Syrora.MpHal.DeviceSimulationEngine
{
    /// <summary>
    /// These attributes let a Probe reference come back from deserialization as the concrete
    /// subclass, value included.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ComplexVectorProbe))]
    [KnownType(typeof(ComplexMatrixProbe))]
    [KnownType(typeof(DoubleVectorProbe))]
    [KnownType(typeof(DoubleMatrixProbe))]
    [KnownType(typeof(EmptyProbe))]
    
    public class Probe
    {
        /// <summary>
        /// The name of the probe
        /// </summary>
        [DataMember]
        public string Name { get; set; }

    }

    [DataContract]
    [KnownType(typeof(ComplexVectorProbe))]
    [KnownType(typeof(ComplexMatrixProbe))]
    [KnownType(typeof(DoubleVectorProbe))]
    [KnownType(typeof(DoubleMatrixProbe))]
    public class ValueProbe<T> : Probe
    {
        /// <summary>
        /// The value probed
        /// </summary>
        [DataMember]
        public T Value { get; set; }
    }


    [DataContract]
    public class DoubleVectorProbe : ValueProbe<double[]>
    {

    }

    [DataContract]
    public class DoubleMatrixProbe : ValueProbe<double[][]>
    {

    }

    [DataContract]
    public class ComplexVectorProbe: ValueProbe<Complex[]>
    {

    }

    [DataContract]
    public class ComplexMatrixProbe : ValueProbe<Complex[][]>
    {

    }

    /// <summary>
    /// A probe with a name and no value.
    /// </summary>
    [DataContract]
    public class EmptyProbe : Probe
    {

    }
}
