using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Enumeration of all inputlevels, that may be used for program autofit.
    /// </summary>
    [DataContract]
    public enum AutoFitInputLevel
    {
        /// <summary>
        /// Invalid Inputlevel.
        /// </summary>
        [EnumMember]
        Undefined = 0,

        /// <summary>
        /// Inputlevel low (approx 55 dB).
        /// </summary>
        [EnumMember]
        Low = 1,

        /// <summary>
        /// Inputlevel Normal (approx 65 dB).
        /// </summary>
        [EnumMember]
        Normal = 2,

        /// <summary>
        /// Inputlevel Very high (approx 75 dB).
        /// </summary>
        [EnumMember]
        High = 3,

        /// <summary>
        /// Mpo measurement
        /// </summary>
        [EnumMember]
        Mpo = 4,
        // Names other callers use
        Medium = Normal,
        LInputNoise = 5,
        L50 = 6,
        L65 = 7,
        L80 = 8,
        L90 = 9,
        // Names 214's AutoFit half uses.
        [EnumMember] AboveNormal = 200, [EnumMember] Silence = 201, [EnumMember] Quiet = 202, [EnumMember] Speech = 203, [EnumMember] Voice = 204, [EnumMember] Adjustment = 205, [EnumMember] Loud = 206, [EnumMember] BelowNormal = 207,
    }
}
