namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// The state of the smart speaker module of an instrument.
/// </summary>
public enum SmartSpeakerState
{
    AttachedNotRecognized,
    Attached_Working_Multipatient,
    Faulty,
    FittingLevelAndSideError,
    FittingLevelAndSpeakerSideError,
    FittingLevelError,
    Incompatible,
    Missing,
    NotInUse,
    Ok,
    SideError,
    Simulation,
    SmartSpeakerAttached,
    SmartSpeakerMissing,
    SmartSpeakerModuleMissing,
    SpeakerSideError,
    // The locked smart speaker (own value), which 174's non-matching-instruments conflict handler does not compare
    SmartSpeakerLocked,
}
