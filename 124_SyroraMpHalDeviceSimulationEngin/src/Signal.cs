using System.Numerics;
using System.Runtime.Serialization;

namespace Syrora.MpHal.DeviceSimulationEngine
{

    /// <summary>
    /// Protected constructor keeps the base abstract in practice; the known-type list lets a
    /// Signal-typed member carry any concrete signal.
    /// </summary>
    [DataContract]
    [KnownType(typeof(SingleChannelComplexMatrixSignal))]
    [KnownType(typeof(SingleChannelDoubleVectorSignal))]
    [KnownType(typeof(SingleChannelComplexVectorSignal))]
    [KnownType(typeof(DualChannelComplexMatrixSignal))]
    [KnownType(typeof(DualChannelComplexVectorSignal))]
    [KnownType(typeof(SingleChannelComplexMatrixSignalWithDirectionalityGains))]
    [KnownType(typeof(EmptySignal))]
    public class Signal
    {
        protected Signal()
        {
        }

        /// <summary>
        /// Frequency axis shared by all values in the signal; value arrays are indexed along it.
        /// </summary>
        [DataMember]
        /// <summary>
        /// The frequencies for the signal
        /// </summary>
        public double[] Frequencies { get; set; }

        /// <summary>
        /// Tag describing the signal's format alongside its runtime type.
        /// </summary>
        [DataMember]
        public SignalType SignalType { get; set; }
    }

    /// <summary>
    /// Signal with no values, only frequencies and type.
    /// </summary>
    [DataContract]
    public class EmptySignal : Signal
    {
        
    }

    /// <summary>
    /// Generic single-channel base; only the closed subclasses listed are meant to be serialized.
    /// </summary>
    [DataContract]
    [KnownType(typeof(SingleChannelComplexMatrixSignal))]
    [KnownType(typeof(SingleChannelDoubleVectorSignal))]
    [KnownType(typeof(SingleChannelComplexVectorSignal))]
    [KnownType(typeof(SingleChannelComplexMatrixSignalWithDirectionalityGains))]
    public class SingleChannelSignal<T> : Signal
    {
        /// <summary>
        /// Two-dimensional response matrix indexed by frequency and block
        /// </summary>
        [DataMember]
        public T Values { get; set; }
    }

    /// <summary>
    /// Real-valued vector, one value per frequency.
    /// </summary>
    [DataContract]
    public class SingleChannelDoubleVectorSignal: SingleChannelSignal<double[]>
    {

    }

    [DataContract]
    public class SingleChannelComplexVectorSignal : SingleChannelSignal<Complex[]>
    {
        
    }

    /// <summary>
    /// Jagged complex matrix; the outer index follows the layout stated on Values.
    /// </summary>
    [DataContract]
    public class SingleChannelComplexMatrixSignal : SingleChannelSignal<Complex[][]>
    {

    }

    /// <summary>
    /// Adds per-frequency directionality gain so later stages can account for it; all zeros when
    /// directionality is not fixed.
    /// </summary>
    [DataContract]
    public class SingleChannelComplexMatrixSignalWithDirectionalityGains : SingleChannelComplexMatrixSignal
    {
        /// <summary>
        /// Maximum amount of gain due to directionality. If there is no fixed directionality, this value is 0.
        /// </summary>
        [DataMember]
        public double[] DirectionalityMaxGain { get; set; }
    }

    /// <summary>
    /// Front and rear microphone channels carried together; both must share the same frequency
    /// axis.
    /// </summary>
    [DataContract]
    [KnownType(typeof(DualChannelComplexMatrixSignal))]
    [KnownType(typeof(DualChannelComplexVectorSignal))]
    public class DualChannelSignal<T> : Signal
    {
        /// <summary>
        /// Front channel signal in dual channel format
        /// </summary>
        [DataMember]
        public T Front { get; set; }

        /// <summary>
        /// Rear channel signal in dual channel format
        /// </summary>
        [DataMember]
        public T Rear { get; set; }
    }

    [DataContract]
    public class DualChannelComplexVectorSignal : DualChannelSignal<Complex[]>
    {
        
    }

    [DataContract]
    public class DualChannelComplexMatrixSignal : DualChannelSignal<Complex[][]>
    {
        
    }
}
