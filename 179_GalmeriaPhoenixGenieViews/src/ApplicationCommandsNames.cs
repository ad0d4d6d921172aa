/*
 * Collects the string values under which commands are identified, as const fields with no
 * behavior. Groups are marked by a prefix in the value: "Launch_" for starting tools and
 * documents, "To_" for moving to steps or states, and plain verbs for opening dialogs, AutoFit and
 * Verifit measurement control, locale and style, and save checks. Because the fields are const,
 * their values are compiled into every referencing assembly, so changing one requires rebuilding
 * those callers. Most values repeat the member name, but several differ, so matching by text must
 * use the value.
 */
namespace Galmeria.Phoenix.GenieViews
{
    /// <summary>
    /// This class defines names of Prism Application Commands that are used in Views.
    /// </summary>
    public static class ApplicationCommandsNames
    {
        /// <summary>
        /// Cancel, finish and start-measurement entries exist for both AutoFit and Verifit, but
        /// only Verifit has a stop entry.
        /// </summary>
        public const string CancelAutoFit = "CancelAutoFit";
        public const string CancelVerifit = "CancelVerifit";
        /// <summary>
        /// nameof yields the member's own identifier, so this value is exactly
        /// "ApplyTransferSettings" and follows the field if it is renamed, unlike the literal
        /// strings around it.
        /// </summary>
        public const string ApplyTransferSettings = nameof(ApplyTransferSettings);

        /// <summary>
        /// The value adds a "Command" suffix that the member name lacks.
        /// </summary>
        public const string CleanupInstrumentStep = "CleanupInstrumentStepCommand";
        public const string CloseAutoFit = "CloseAutoFit";
        public const string CloseFeaturesOverview = "CloseFeaturesOverview";

        /// <summary>
        /// This is another nameof entry, so its value is the identifier itself.
        /// </summary>
        public const string ConnectToDetectedInstruments = nameof(ConnectToDetectedInstruments);

        public const string AutoFitIsConnecting = "AutoFitIsConnecting";

        public const string AutoFitPrint = "AutoFitPrint";

        /// <summary>
        /// Decide and DecideNot form a pair; GoToQuickToolsIfDecided, ToQuickTools and
        /// ToQuickToolsInitialize further down share the QuickTools name.
        /// </summary>
        public const string DecideNotToEnterQuickTools = "DecideNotToEnterQuickTools";
        public const string DecideToEnterQuickTools = "DecideToEnterQuickTools";

        /// <summary>
        /// Pediatric settings appear in four entries: this one, OnPediatricSettingsDialogClose,
        /// OpenPediatricSettingsIfAllowed and ResetOpenPediatricSettingsOnce.
        /// </summary>
        public const string DecideToOpenPediatricSettingsDialog = "DecideToOpenPediatricSettingsDialog";


        public const string DelayAPTPDisclaimerDialog = "DelayAPTPDisclaimerDialog";

        public const string EditTemplate = "EditTemplate";
        
        public const string FinishAutoFit = "FinishAutoFit";
        public const string FinishVerifit = "FinishVerifit";

        public const string ForceSendConfigurationToVerifit = "ForceSendConfigurationToVerifit";

        public const string GoToQuickToolsIfDecided = "GoToQuickToolsIfDecided";

        public const string InvalidateVerifitConfiguration = "InvalidateVerifitConfiguration";

        /// <summary>
        /// Launch entries use a "Launch_" prefix followed by the tool name, but the casing inside
        /// some values differs from the member names and must be matched as written.
        /// </summary>
        public const string LaunchAccessoryUpdater = "Launch_AccessoryUpdater";
        public const string LaunchBimodalInfo = "Launch_BimodalInfo";
        public const string LaunchCableOverview = "Launch_CableOverview";
        public const string LaunchCableOverviewLocal = "Launch_CableOverviewLocal";
        /// <summary>
        /// The value spells "CHILD" in capitals, unlike the member name.
        /// </summary>
        public const string LaunchChildFamilyMember = "Launch_CHILDFamilyMember";
        public const string LaunchChildrenHomeInventory = "Launch_ChildrenHomeInventory";
        public const string LaunchCounselingTool = "Launch_CounselingTool";
        public const string LaunchCrosInfo = "Launch_CrosInfo";
        public const string LaunchDaiFm = "Launch_DaiFm";
        public const string LaunchEarlyListeningFunction = "Launch_EarlyListeningFunction";
        public const string LaunchInstructionsForUse = "Launch_InstructionsForUse";
        public const string LaunchInstructionVideos = "Launch_InstructionVideos";
        /// <summary>
        /// Both PEACH values are written in capitals, unlike their member names.
        /// </summary>
        public const string LaunchPeachRatingScale = "Launch_PEACHRatingScale";
        public const string LaunchPeachScoreSheet = "Launch_PEACHScoreSheet";
        public const string LaunchProductInformation = "Launch_ProductInformation";
        public const string LaunchProgrammingDevicesOverview = "Launch_ProgrammingDevicesOverview";
        public const string LaunchResourceCenter = "Launch_ResourceCenter";
        public const string LaunchSingleInstructionVideos = "Launch_SingleInstructionVideos";
        public const string LaunchTechnicalMeasurementGuide = "Launch_TechnicalMeasurementGuide";
        public const string LaunchTinnitusChecklist = "Launch_TinnitusChecklist";

        public const string OnPediatricSettingsDialogClose = "OnPediatricSettingsDialogClose";

        public const string OpenAutoFitSiiTable = "OpenAutoFitSiiTable";
        /// <summary>
        /// The value is "CloseSiiTable", which drops the AutoFit part that OpenAutoFitSiiTable
        /// keeps in its value.
        /// </summary>
        public const string CloseAutoFitSiiTable = "CloseSiiTable";
        public const string OpenAutoFitErrorDialog = "OpenAutoFitErrorDialog";
        public const string OpenCommunicationError = "OpenCommunicationError";
        public const string OpenDisconnectingEntertainment = "OpenDisconnectingEntertainment";
        public const string OpenEndUserCodeGeneration = "OpenEndUserCodeGeneration";
        public const string OpenHelp = "OpenHelp";
        public const string OpenIncompatibleSettings = "OpenIncompatibleSettings";
        public const string OpenIncompatibleSettingsConfirmation = "OpenIncompatibleSettingsConfirmation";
        public const string OpenPediatricSettingsIfAllowed = "OpenPediatricSettingsIfAllowed";
        /// <summary>
        /// The value is "OpenPreferencePanel", so the member name's "OnSpecific" part is absent.
        /// </summary>
        public const string OpenPreferencesOnSpecificPanel = "OpenPreferencePanel";
        public const string OpenReportsPreviewDialog = "OpenReportsPreviewDialog";
        public const string OpenSwitchClientEntertainment = "OpenSwitchClientEntertainment";
        public const string OpenVerifitCommunicatingEntertainment = "OpenVerifitCommunicatingEntertainment";
        public const string OpenAutoFitCommunicatingEntertainment = "OpenAutoFitCommunicatingEntertainment";
        public const string OpenWebsite = "OpenWebsite";

        public const string PauseFeedbackIndicatorInTool = "PauseFeedbackIndicatorInTool";

        public const string ResetExecuteAutoDetectOnce = "ResetExecuteAutoDetectOnce";
        public const string ResetOpenPediatricSettingsOnce = "ResetOpenPediatricSettingsOnce";

        public const string SaveFittingSession = "SaveFittingSession";
        public const string ShowFittingRanges = "ShowFittingRanges";
        public const string ShowPrescriptionChangedDialog = "ShowPrescriptionChangedDialog";

        public const string SignalVerifitDeviceUncalibrated = "SignalVerifitDeviceUncalibrated";
        public const string StartMeasurementAutoFit = "StartMeasurementAutoFit";
        public const string StartMeasurementVerifit = "StartMeasurementVerifit";
        public const string StartMonitoringConnectionLost = "StartMonitoringConnectionLost";

        public const string StopMeasurementVerifit = "StopMeasurementVerifit";

        public const string SwitchToP1 = "SwitchToP1";

        public const string ToggleAudioPlayerPanel = "ToggleAudioPlayerPanel";

        /// <summary>
        /// Navigation entries put "To_" before the rest of the member name; for example, ToAutoFit
        /// becomes "To_AutoFit".
        /// </summary>
        public const string ToAccessories = "To_Accessories";
        public const string ToAutoFit = "To_AutoFit";
        public const string ToBasicFitting = "To_BasicFitting";
        public const string ToBatteries = "To_Batteries";

        public const string ToClientStep = "To_ClientStep";
        public const string ToDemoManager = "To_DemoManager";
        public const string ToFittingStep = "To_FittingStep";
        public const string ToInstrumentStep = "To_InstrumentStep";
        public const string ToInstrumentUpdater = "To_InstrumentUpdater";
        public const string ToOpenSessionAtAppropriateStep = "To_OpenSessionAtAppropriateStep";
        public const string ToPreviousState = "To_PreviousState";
        public const string ToQuickTools = "To_QuickTools";
        public const string ToQuickToolsInitialize = "To_QuickToolsInitialize";
        public const string ToQuit = "To_Quit";
        public const string ToShutdown = "To_Shutdown";

        public const string UiSetLocale = "UiSetLocale";
        public const string UiSetStyle = "UiSetStyle";

        /// <summary>
        /// These three entries follow the same "To_" prefix rule as the block above.
        /// </summary>
        public const string ToButtonsAndTaps = "To_ButtonsAndTaps";
        public const string ToVisualIndicators = "To_VisualIndicators";
        public const string ToAudibleIndicators = "To_AudibleIndicators";

        // Entertainments
        public const string CheckForSaveBeforeQuit = "CheckForSaveBeforeQuit";
        /// <summary>
        /// Two more nameof entries, so their values equal their identifiers.
        /// </summary>
        public const string ExpandAudioPlayerPanel = nameof(ExpandAudioPlayerPanel);
        public const string CollapseAudioPlayerPanel = nameof(CollapseAudioPlayerPanel);
        public const string CheckForSaveBeforeClientStep = "CheckForSaveBeforeClientStep";
        public const string CheckForSaveBeforeSwitchClient = "CheckForSaveBeforeSwitchClient";
        /// <summary>
        /// The value carries a "Command" suffix, like CleanupInstrumentStep.
        /// </summary>
        public const string CheckChildAgeGroupHasChanged = "CheckChildAgeGroupHasChangedCommand";
        /// <summary>
        /// nameof again, so the value is the identifier itself.
        /// </summary>
        public const string ShowSaveSettingsBeforeClientSwitchView = nameof(ShowSaveSettingsBeforeClientSwitchView);
        /// <summary>
        /// The value ends in "Warning", not "Dialog" as the member name does.
        /// </summary>
        public const string ShowContinueWithRemDialog = "ShowContinueWithRemWarning";
    }
}
