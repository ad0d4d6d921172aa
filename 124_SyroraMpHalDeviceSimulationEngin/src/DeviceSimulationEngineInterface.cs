/*
 * Declares the WCF wire contract for a device simulation engine: a signal-type enum, settings
 * records and a service interface with two operations. Callers send signals with either a typed
 * Settings array or a loose dictionary of DSP parameters plus probe names, and get back an array
 * of Response. The serializer resolves the concrete Settings subclasses in that array through the
 * KnownType list on Settings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Syrora.MpHal.DeviceSimulationEngine
{
    #region Contracts

    [DataContract]
    public enum SignalType
    {
        /// <summary>
        /// Each alias below has the same numeric value as Sinusoid or Noise, so at run time Tone,
        /// Acoustical and Mixed cannot be told apart from Sinusoid. Only the two members marked
        /// EnumMember are named in the data contract.
        /// </summary>
        [EnumMember]
        Sinusoid,
        [EnumMember]
        Noise,
        // Names the simulation blocks use for the two stationary test signals.
        Tone = Sinusoid,
        PureToneComplex = Sinusoid,
        Acoustical = Sinusoid,
        Broadband = Noise,
        WhiteNoiseComplex = Noise,
        // The auxiliary (telecoil/streaming) gain path's names for the same two signals: as the acoustic gain path does
        // for Tone and Broadband, it gains a Mixed signal column by column and an Audio signal with one gain for all.
        Audio = Noise,
        Mixed = Sinusoid,
        // The device simulation manager's names: a level spectrum (tone sweep) and a noise
        // spectrum given by its coefficients.
        Level = Sinusoid,
        Coefficient = Noise
    }
    #endregion

    /// <summary>
    /// This is a standalone contract that does not derive from Settings, so it cannot be placed in
    /// the Settings array that Simulate takes.
    /// </summary>
    [DataContract]
    public class MpoSettings
    {
        [DataMember]
        public Version Generation{ get; set; }
        [DataMember]
        public int[] BsMap { get; set; }
        [DataMember]
        public int[] OsStartIdx { get; set; }
        [DataMember]
        public int[] OsStopIdx{ get; set; }
        [DataMember]
        public int[] Map { get; set; }
        [DataMember]
        public double[] Value { get; set; }
        [DataMember]
        public double[] TechValue { get; set; }
        [DataMember]
        public double[] LeAtkCoef { get; set; }
        [DataMember]
        public double[] LeRelCoef { get; set; }
        [DataMember]
        public double[] OgleRelMinval { get; set; }
        [DataMember]
        public double[] OgleCalibValue { get; set; }
        [DataMember]
        public  int[] RmsOsStartIdx{ get; set; }
        [DataMember]
        public int[] RmsOsStopIdx{ get; set; }
        [DataMember]
        public double[] RmsNoiseOffsetSmooth { get; set; }
        [DataMember]
        public double[] RmsNoiseOffsetFast { get; set; }
        [DataMember]
        public double[] MaxBandLvlDiff { get; set; }
        [DataMember]
        public double[] RmsCalibValue{ get; set; }
    }

    /// <summary>
    /// It is listed among the known types of Settings, so a receiver block can travel inside the
    /// Settings array passed to Simulate.
    /// </summary>
    [DataContract]
    public class ReceiverSettings : Settings
    {
        [DataMember]
        public double[] StandardSpecificationFrequencies{ get; set; }
        [DataMember]
        public double[][] RecSens{ get; set; }
        [DataMember]
        public double[] MeasurementInputVoltage{ get; set; }
    }

    /// <summary>
    /// Every derived type that may arrive in a Settings array must be named in this KnownType list.
    /// The data contract serializer rejects a derived type it was not told about when it
    /// deserializes the polymorphic array.
    /// </summary>
    [DataContract]
    [KnownType(typeof(InputAcousticsTransformationSettings))]
    [KnownType(typeof(MicrophoneSettings))]
    [KnownType(typeof(FrontEndSettings))]
    [KnownType(typeof(DspAnalysisSettings))]
    [KnownType(typeof(DspInputCorrectionSettings))]
    [KnownType(typeof(DspDirectionalitySettings))]
    [KnownType(typeof(DspGainPathSettings))]
    [KnownType(typeof(DspFrequencyLoweringSettings))]
    [KnownType(typeof(DspMpo24BwReductionSettings))]
    [KnownType(typeof(DspMpoSettings))]
    [KnownType(typeof(DspSynthesisSettings))]
    [KnownType(typeof(DspSafetyMpoSettings))]
    [KnownType(typeof(BackEndSettings))]
    [KnownType(typeof(ReceiverSettings))]
    [KnownType(typeof(DspTinnitusShapingSettings))]
    [KnownType(typeof(DspTinnitusSignalGeneratorSettings))]
    [KnownType(typeof(DspAuxIirSettings))]
    [KnownType(typeof(DspGainPathAuxSettings))]
    [KnownType(typeof(DspGainPathAuxStreamingSettings))]
    [KnownType(typeof(TelecoilFrontEndSettings))]
    public class Settings
    {
        /// <summary>
        /// The protected constructor keeps callers from creating a bare Settings, so each array
        /// entry they build is a concrete block type. The serializer itself does not run
        /// constructors when it rebuilds objects.
        /// </summary>
        protected Settings() { }
        [DataMember]
        public string[] ProbeNames { get; set; }
        [DataMember]
        public Version Generation { get; set; }
    }

    /// <summary>
    /// It adds no members of its own, but being a distinct type it appears separately in the
    /// KnownType list and keeps its own type across serialization.
    /// </summary>
    [DataContract]
    public class TelecoilFrontEndSettings : FrontEndSettings
    {
    }

    [ServiceContract]
    public interface IDeviceSimulationEngine
    {
        [OperationContractAttribute]
        Response[] Simulate(Signal[] signals, Settings[] settings);

        [OperationContractAttribute]
        Response[] SimulateDsp(Signal[] signals, IDictionary<string, object> dspParams, string[] probeNames);
    }
}
