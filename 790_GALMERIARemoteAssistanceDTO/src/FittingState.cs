using System.Runtime.Serialization;

namespace GALMERIA.RemoteAssistance.DTO
{
    /// <summary>The fitting state of a selected hearing instrument as both remote-assistance participants exchange it.</summary>
    [DataContract(Namespace = "")]
    public enum FittingState
    {
        [EnumMember]
        New,
        [EnumMember]
        Incomplete,
        [EnumMember]
        Completed,
        [EnumMember]
        Unknown
    }
}
