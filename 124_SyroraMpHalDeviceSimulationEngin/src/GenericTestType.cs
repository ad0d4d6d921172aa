/*
 * Serializable test cases that name a method, supply its input arguments as plain objects and hold
 * the expected output. The block and simulation variants add one settings object or an array of
 * them, typed as the base Settings. Because these members are declared as object or Settings, the
 * KnownType lists tell the data contract serializer which concrete runtime types it may meet when
 * reading or writing them.
 */
using System.Numerics;
using System.Runtime.Serialization;

namespace Syrora.MpHal.DeviceSimulationEngine
{
    /// <summary>
    /// BlockSettings is declared as the base Settings, so a derived settings type missing from this
    /// list cannot be deserialized here.
    /// </summary>
    [DataContract]
    [KnownType(typeof(InputAcousticsTransformationSettings))]
    [KnownType(typeof(MicrophoneSettings))]
    [KnownType(typeof(FrontEndSettings))]
    [KnownType(typeof(DspAnalysisSettings))]
    [KnownType(typeof(DspGainPathSettings))]
    [KnownType(typeof(DspSynthesisSettings))]
    [KnownType(typeof(BackEndSettings))]
    [KnownType(typeof(ReceiverSettings))]
    public class GenericBlockTestType : GenericStaticMethodTestType
    {
        [DataMember]
        public Settings BlockSettings { get; set; }
    }

    /// <summary>
    /// Same known settings list as the single-block case, but here it applies to each array
    /// element.
    /// </summary>
    [DataContract]
    [KnownType(typeof(InputAcousticsTransformationSettings))]
    [KnownType(typeof(MicrophoneSettings))]
    [KnownType(typeof(FrontEndSettings))]
    [KnownType(typeof(DspAnalysisSettings))]
    [KnownType(typeof(DspGainPathSettings))]
    [KnownType(typeof(DspSynthesisSettings))]
    [KnownType(typeof(BackEndSettings))]
    [KnownType(typeof(ReceiverSettings))]
    public class GenericSimulationTestType : GenericStaticMethodTestType
    {
        [DataMember]
        public Settings[] BlockSettings { get; set; }
    }
    
    
    /// <summary>
    /// InputArgs and ExpectedOutput are typed object, so each non-primitive runtime type used in
    /// them, such as a Complex[][] argument, must be listed here.
    /// </summary>
    [DataContract]
    [KnownType(typeof(double[]))]
    [KnownType(typeof(double[][]))]
    [KnownType(typeof(Complex))]
    [KnownType(typeof(Complex[]))]
    [KnownType(typeof(Complex[][]))]
    [KnownType(typeof(Complex[][][]))]
    [KnownType(typeof(int[]))]
    [KnownType(typeof(Signal))]
    [KnownType(typeof(Response))]
    [KnownType(typeof(SignalType))]
    [KnownType(typeof(FrontRearCollection<Complex[][]>))]
    public class GenericStaticMethodTestType
    {

        [DataMember]
        public string MethodName { get; set; }

        [DataMember]
        public object[] InputArgs { get; set; }

        /// <summary>
        /// Compared against the method's result, so its runtime type must match one of the known
        /// types.
        /// </summary>
        [DataMember]
        public object ExpectedOutput { get; set; }

    }
}
