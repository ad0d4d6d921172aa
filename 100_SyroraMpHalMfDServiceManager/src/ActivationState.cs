/*
 * The two activation states reported for a session and port, serializable as a data contract.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.MfDServiceManager;

[DataContract]
public enum ActivationState
{
    [EnumMember]
    Activated,

    [EnumMember]
    Deactivated,
}
