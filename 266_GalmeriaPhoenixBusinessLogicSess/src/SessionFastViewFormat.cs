/*
 * Names the format of fast-view bytes; Unknown is zero and is therefore the default value.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

[DataContract]
public enum SessionFastViewFormat
{
    [EnumMember]
    Unknown,
    [EnumMember]
    Pdf,
    [EnumMember]
    Rtf,
    [EnumMember]
    Jpg,
    [EnumMember]
    Png = 4
}
