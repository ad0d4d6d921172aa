namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Chooses how and when represcription is done.
/// </summary>
public enum ReprescriptionMethod
{
    /// <summary>Default represcription method</summary>
    Default,

    /// <summary>Represcribe should be driven by the represcription module and state machine</summary>
    DrivenByStateMachine,

    /// <summary>Represcribe will be triggered and all events ignored from represcription module API</summary>
    DrivenByStateMachineIgnoreEvents,
    
    /// <summary>Silent represcription. Represcribes only if settings have been changed. </summary>
    Silent,

    /// <summary>Ask user when closing fitting session.</summary>
    AskUserWhenClosing,

    /// <summary>Ask user immediately.</summary>
    AskUserImmediately,

    /// <summary>Subscriber represcribes when closing</summary>
    SubscriberReprescribesWhenClosing,

    // 179's AcousticsViewModel: the user is queried on a suggestion its handler does not claim (as AskUserImmediately)
    UserQuery = AskUserImmediately,

    // 179's audiometric audiogram, program manager (both), Verifit and in-situ audiometry view models: a handling of their
    // own is shown by no caller and ReprescriptionModuleBase throws on a method it does not know; their suggestions take
    // the default handling
    ProcessDynamic = Default,
    UpdateUi = Default,
    SuggestedRotationOfCurrentProgram = Default,
    ShowFitting = Default,
    InSituCurveChanged = Default,
    // 179's RECD/REUG screens
    APriori = Default,
}
