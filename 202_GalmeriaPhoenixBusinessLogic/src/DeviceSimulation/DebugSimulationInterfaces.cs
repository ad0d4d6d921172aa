using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.DeviceSimulation
{
    /// <summary>
    /// Sound incidence for the device simulation.
    /// </summary>
    [DataContract]
    public enum SoundIncidence
    {
        /// <summary>
        /// The angle is 0°.
        /// </summary>
        [EnumMember]
        Angle0,

        /// <summary>
        /// The angle is 45°.
        /// </summary>
        [EnumMember]
        Angle45
    }

    /// <summary>
    /// Parameter type in the IDeviceSoundEnvironment describing the units of put parameters.
    /// 
    /// This parameter is relevant to Microphone Simulator (used for Insitu).
    /// </summary>
    [DataContract]
    public enum OutputSignalUnit
    {
        /// <summary>
        /// Sound Pressure Level (dB SPL)
        /// </summary>
        [EnumMember(Value = "DBSPL")]
        DBSPL,

        /// <summary>
        /// Unit for measuring the Just Noticeable Difference for Intensity (dB uN)
        /// </summary>
        [EnumMember(Value = "DBuN")]
        DBuN,
        SoundPressureLevel = DBSPL,
        Dbspl = DBSPL,
        VoltageAfterHa = DBuN,
        DbVs = DBuN
    }

    /// <summary>
    /// Whether the spectrum signal is sound or noise
    /// </summary>
    [DataContract]
    public enum SpectrumSignalType
    {
        /// <summary>
        /// Noise signal
        /// </summary>
        [EnumMember]
        Noise,

        /// <summary>
        /// Sound signal
        /// </summary>
        [EnumMember]
        Sinusoid,
        // The names 227 converts a stimulus by (noise-like ICS stimuli, other stimuli) and hands the HAL by.
        White = Noise,
        Pink = Sinusoid,
        Inter = Noise,
        Intra = Sinusoid
    }
}
