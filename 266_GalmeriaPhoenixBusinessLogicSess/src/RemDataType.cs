using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

[DataContract]
public enum RemDataType
{
    /// <summary>
    /// Selects which ear measurements LoadREMDataByType loads.
    /// </summary>
    [EnumMember]
    Recd,
    [EnumMember]
    Reud,
    RECD = Recd,
    [EnumMember] REURGain = 200,
    [EnumMember] Rtube = 2,
    [EnumMember] Fttgm = 3,
    // 179's REUG screen: the real-ear unaided gain
    Reug = REURGain
}
