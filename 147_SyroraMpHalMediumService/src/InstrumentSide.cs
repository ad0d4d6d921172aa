using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumService
{
    /// <summary>
    ///     Instrument side
    /// </summary>
    [DataContract]
    public enum InstrumentSide
    {
        /// <summary>
        ///     Both instruments
        /// </summary>
        [EnumMember] Both,
        /// <summary>
        ///     Only the left side instrument 
        /// </summary>
        [EnumMember] Left,
        /// <summary>
        ///     Only the right side instrument
        /// </summary>
        [EnumMember] Right,
        /// <summary>
        ///     No side bound (indicator lights of both sides)
        /// </summary>
        [EnumMember] NotSpecified
    }
}
