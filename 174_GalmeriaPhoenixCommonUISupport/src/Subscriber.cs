namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Used when unsubscribing from the represcription module.
/// </summary>
public enum Subscriber
{
    Default,
    StateMachine,
    ViewModel,

    // 179's program manager view models subscribe as view models (ReprescriptionModuleBase knows only Default,
    // StateMachine and ViewModel and throws on any other)
    ProgramManagerViewModel = ViewModel,
    ProgramManagerOld = ViewModel,
    // 179's AcousticsViewModel subscribes its own handler as a view model
    AcousticsTool = ViewModel,
    // 179's audiometric audiogram, Verifit and in-situ audiometry view models subscribe as view models too
    ChangeRepresAudiogram = ViewModel,
    Verifit = ViewModel,
    BusinessLogicState = ViewModel,
    // and 179's RECD/REUG screens
    RealEar = ViewModel,
}
