using System.Runtime.Serialization;

namespace GALMERIA.RemoteAssistance.DTO
{
    /// <summary>The side of a selected hearing instrument as both remote-assistance participants exchange it.</summary>
    [DataContract(Namespace = "")]
    public enum HearingInstrumentSide
    {
        [EnumMember]
        Left,
        [EnumMember]
        Right,
        [EnumMember]
        Unknown
    }
}
