using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager;

/// <summary>
/// Exposed data contract enum with members defining state of in situ audiometry.
/// </summary>
[DataContract]
public enum InSituStatus
{
    /// <summary>
    /// Indicating the current tone playing has been deactivated.
    /// </summary>
    [EnumMember]
    Deactivated,

    /// <summary>
    /// Indicating the current tone playing has been activated.
    /// </summary>
    [EnumMember]
    Activated,

    /// <summary>
    /// Indicating that the talk over state is active.
    /// </summary>
    [EnumMember]
    TalkOver,

    /// <summary>
    /// Indicating that deactivation is required.
    /// </summary>
    [EnumMember]
    DeactivationRequired,
}
