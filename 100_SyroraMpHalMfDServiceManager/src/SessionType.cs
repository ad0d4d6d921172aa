/*
 * Session kinds that an operation package can name as its minimum required session.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.MfDServiceManager;

[DataContract]
public enum SessionType
{
    [EnumMember]
    Shared,

    [EnumMember]
    ReadOnly,

    [EnumMember]
    ExclusiveWrite,

    [EnumMember]
    Exclusive,
    Session,
    NoSession,
    PairingSession,
    PermanentPairingSession,
}
