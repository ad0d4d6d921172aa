using System.Runtime.Serialization;

namespace Syrora.MpHal.DeviceSimulationManager
{
    [DataContract]
    public class Inlets
    {
        [DataMember]
        public PolarSpectrum? Front { get; set; }

        [DataMember]
        public PolarSpectrum? Rear { get; set; }
    }

    [DataContract]
    public class PolarSpectrum
    {
        /// <summary>
        /// Property names are the serialized member names, so renaming one breaks existing clients;
        /// each array may arrive null.
        /// </summary>
        [DataMember]
        public double[]? Frequencies { get; set; }

        [DataMember]
        public double[]? Magnitude { get; set; }

        [DataMember]
        public double[]? Phase { get; set; }
    }
    
    [DataContract]
    public enum SpectrumSignalType
    {
        [EnumMember]
        Noise,

        [EnumMember]
        Sinusoid,

        // The simulation manager's names: a level spectrum (tone sweep) and a noise spectrum
        // given by its coefficients.
        Level = Sinusoid,
        Coefficient = Noise,
        // The names the fitting software's facade (227) hands its noise and other stimuli by.
        White = Noise,
        Pink = Sinusoid
    }

    [DataContract]
    public enum OutputSignalUnit
    {
        /// <summary>
        /// The Value strings fix the wire names, so renaming DBSPL or DBuN in code leaves
        /// serialized messages unchanged.
        /// </summary>
        [EnumMember(Value = "DBSPL")]
        DBSPL,
        [EnumMember(Value = "DBuN")]
        DBuN,

        // The simulation manager's names: dB SPL for air conduction, dB re 1 µN for bone
        // anchored devices.
        dBSPL = DBSPL,
        dBreV = DBuN,
        // The fitting software's facade (227) reads the dB SPL output by this name.
        GainAtTm1 = DBSPL,
        VoltageAfterHa = DBuN
    }

    [DataContract]
    public enum SoundIncidence
    {
        /// <summary>
        /// Without an explicit Value these members serialize by their names, so renaming one
        /// changes what clients send and receive.
        /// </summary>
        [EnumMember]
        Angle0,
        [EnumMember]
        Angle45
    }
}
