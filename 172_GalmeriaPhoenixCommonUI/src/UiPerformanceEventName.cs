/*
 * Holds the names of UI performance events as string constants, each equal to its own identifier
 * through nameof, so a name and its text cannot drift apart. Many names come in ...Start and
 * ...End pairs. Two flows add a ...FallbackEnd beside the End, which gives a third string for the
 * same flow.
 */
namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// String constants for UI performance events.
/// </summary>
public static class UiPerformanceEventName
{
    /// <summary>
    /// nameof turns the identifier into its text at compile time, so renaming a constant also
    /// changes the string it stands for, and anything matching on the old text would stop matching.
    /// </summary>
    public const string FirstViewInStepConstructed = nameof(FirstViewInStepConstructed);
    public const string StartupViewLoaded = nameof(StartupViewLoaded);
    public const string ChangingStep = nameof(ChangingStep);
    public const string ChangingTool = nameof(ChangingTool);
    public const string SaveAndExit = nameof(SaveAndExit);
    public const string DetectClicked = nameof(DetectClicked);
    public const string DetectionStarted = nameof(DetectionStarted);
    public const string InstrumentDetected = nameof(InstrumentDetected);
    public const string DetectionCompleted = nameof(DetectionCompleted);
    public const string ContinueConnection = nameof(ContinueConnection);
    public const string InstrumentConnected = nameof(InstrumentConnected);
    public const string OnAddingProgram = nameof(OnAddingProgram);
    public const string EditingProgram = nameof(EditingProgram);
    public const string DeletingProgram = nameof(DeletingProgram);
    public const string SavingCustomLabels = nameof(SavingCustomLabels);
    public const string CopyingProgram = nameof(CopyingProgram);
    public const string SwappingProgram = nameof(SwappingProgram);
    public const string MovingProgram = nameof(MovingProgram);
    /// <summary>
    /// Being const, each value is copied into every assembly that reads it when that assembly is
    /// compiled, so a renamed value reaches those assemblies only after they are rebuilt.
    /// </summary>
    public const string ChangingProgram = nameof(ChangingProgram);
    public const string ProgramSelectorViewConstructed = nameof(ProgramSelectorViewConstructed);
    public const string FittingGraphViewConstructed = nameof(FittingGraphViewConstructed);
    public const string ChangingGains = nameof(ChangingGains);
    public const string GraphsUpdated = nameof(GraphsUpdated);
    public const string CustomLabelsUpdated = nameof(CustomLabelsUpdated);
    public const string LaunchFirmwareUpdaterToolExecuted = nameof(LaunchFirmwareUpdaterToolExecuted);
    public const string ToolActivated = nameof(ToolActivated);
    public const string FirmwareViewConstructed = nameof(FirmwareViewConstructed);
    public const string FirmwareUpgradeWindowClosing = nameof(FirmwareUpgradeWindowClosing);
    public const string PopupShown = nameof(PopupShown);
    public const string PopupClosed = nameof(PopupClosed);
    /// <summary>
    /// The Start and End constants are separate strings, and nothing here ties one to the other, so
    /// both halves of a pair must be renamed together by hand.
    /// </summary>
    public const string ExecuteSaveFittingSessionStart = nameof(ExecuteSaveFittingSessionStart);
    public const string ExecuteSaveFittingSessionEnd = nameof(ExecuteSaveFittingSessionEnd);
    public const string FittingSessionSaved = nameof(FittingSessionSaved);
    public const string CreateFastViewDataStart = nameof(CreateFastViewDataStart);
    public const string CreateFastViewDataEnd = nameof(CreateFastViewDataEnd);
    public const string ConnectionFlowStart = nameof(ConnectionFlowStart);
    public const string ConnectionFlowEnd = nameof(ConnectionFlowEnd);
    public const string ConnectionStatusChanged = nameof(ConnectionStatusChanged);
    /// <summary>
    /// Detection and binaural conflict resolution each have their own Start and End pair, which are
    /// distinct strings despite the shared ConflictResolution part.
    /// </summary>
    public const string DetectionConflictResolutionStart = nameof(DetectionConflictResolutionStart);
    public const string DetectionConflictResolutionEnd = nameof(DetectionConflictResolutionEnd);
    public const string BinauralConflictResolutionStart = nameof(BinauralConflictResolutionStart);
    public const string BinauralConflictResolutionEnd = nameof(BinauralConflictResolutionEnd);
    public const string DemoFlexWizardRequested = nameof(DemoFlexWizardRequested);
    public const string DemoFlexWizardOpened = nameof(DemoFlexWizardOpened);
    public const string DetectionFromDemoFlexWizardRequested = nameof(DetectionFromDemoFlexWizardRequested);
    public const string DemoFlexWizardReconnectClicked = nameof(DemoFlexWizardReconnectClicked);
    public const string DemoFlexWizardReconnectCompleted = nameof(DemoFlexWizardReconnectCompleted);
    public const string TinnitusToDeviceLoadedStart = nameof(TinnitusToDeviceLoadedStart);
    public const string TinnitusToDeviceLoadedEnd = nameof(TinnitusToDeviceLoadedEnd);
    /// <summary>
    /// FallbackEnd is a different string from End, so wherever these names are compared it is told
    /// apart from the normal end of the same flow.
    /// </summary>
    public const string TinnitusToDeviceLoadedFallbackEnd = nameof(TinnitusToDeviceLoadedFallbackEnd);
    public const string WaitingRoomToStartSessionStart = nameof(WaitingRoomToStartSessionStart);
    public const string WaitingRoomToStartSessionEnd = nameof(WaitingRoomToStartSessionEnd);
    /// <summary>
    /// The WaitingRoom group repeats the Tinnitus pattern of Start, End and FallbackEnd.
    /// </summary>
    public const string WaitingRoomToStartSessionFallbackEnd = nameof(WaitingRoomToStartSessionFallbackEnd);
}
