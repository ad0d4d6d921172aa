/*
 * Declares the contract for building usage-logging events, plus the enums and logging interface
 * that Verifit and real-ear screens use. Each IUsageLoggingEventsFactory method turns plain values
 * from a UI feature into a UsageLoggingEventBase for the caller to handle. IVerifitUsageLogging
 * instead records Verifit actions through void methods, with VerifitSetting naming which setting
 * changed. Enum members here use implicit numbering, so their declaration order fixes their
 * numeric values.
 */
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings.UsageLogging;
using Galmeria.Phoenix.CommonUI.Support.UsageLogging.Events;
// using Galmeria.Phoenix.Core;
using Galmeria.Phoenix.UsageLogging;
using System;
using Galmeria.Phoenix.BusinessLogic;
using DeviceType = Galmeria.Phoenix.BusinessLogic.DetectConnectManager.DeviceType;
using PreferenceChangedEvent = Galmeria.Phoenix.CommonUI.Preferences.PreferenceChangedEvent;

namespace Galmeria.Phoenix.CommonUI.Support.UsageLogging;

using InstrumentStatus = Galmeria.Phoenix.UsageLogging.InstrumentStatus; // the usage-logging status, not the namespace ...Support.InstrumentStatus

/// <summary>
/// Exposes only creation methods and no properties or events, so the contract itself carries no
/// state between calls and imposes no call order.
/// </summary>
public interface IUsageLoggingEventsFactory
{
    /// <summary>
    /// Receives the BLE connectivity of each device type per side together with the sides connected
    /// at that moment.
    /// </summary>
    UsageLoggingEventBase CreateSessionEndedEvent(
        IReadOnlyDictionary<DeviceType, ObservableSideable<bool>> bleConnectivityDevices,
        StrictSide[] connectedSides);

    UsageLoggingEventBase CreateHelpDataShownEvent(string fileName, string section);

    UsageLoggingEventBase CreateExternalToolLaunchedEvent(string toolName);

    /// <summary>
    /// The report-saved, email-created and printed events share the same inputs, an array of report
    /// data plus the name of the view that produced them, and differ only in the output action.
    /// </summary>
    UsageLoggingEventBase CreateReportSavedToPdfEvent(UsageLoggerReportData[] reportsData, string viewName);

    UsageLoggingEventBase CreateReportEmailCreatedEvent(UsageLoggerReportData[] reportsData, string viewName);

    UsageLoggingEventBase CreateReportPrintedEvent(UsageLoggerReportData[] reportsData, string viewName);

    UsageLoggingEventBase CreatePrintDialogNewTitlePageTemplateAddedEvent();

    /// <summary>
    /// The before and after transfer events take the same source and target session ids, so a pair
    /// of them can bracket one transfer action.
    /// </summary>
    UsageLoggingEventBase CreateBeforeTransferActionInvokedEvent(string sourceSessionId, string targetSessionId);

    UsageLoggingEventBase CreateAfterTransferActionInvokedEvent(string sourceSessionId, string targetSessionId);

    UsageLoggingEventBase CreateTransferSettingsBecameAvailableEvent(
        Sideable<InstrumentKey> sourceInstrument, Sideable<InstrumentKey> targetInstrument);

    UsageLoggingEventBase CreateTransferSettingsAvailabilityInConflictResolutionEvent(
        string sourceSessionId,
        string targetSessionId,
        TransferSettingsAvailabilityInConflictResolution state,
        string message);

    UsageLoggingEventBase CreatePreconditionValidationFailedEvent(TransferSettingsValidationStatus validationStatus);

    /// <summary>
    /// Initialization and session start both take the user's Guid, while the session-invalid event
    /// takes no arguments.
    /// </summary>
    UsageLoggingEventBase CreateInitializedEvent(Guid userId);

    UsageLoggingEventBase CreateStepChangedEvent(string stepName);

    UsageLoggingEventBase CreateToolChangedEvent(string toolName);

    UsageLoggingEventBase CreatePreferenceChangedEvent(PreferenceChangedEvent eventArgs);

    UsageLoggingEventBase CreateTinnitusSoundPlayedEvent(Trimmer trimmer);

    UsageLoggingEventBase CreateTinnitusMuteEvent(bool tinnitusMute);

    UsageLoggingEventBase CreateDetectionCompletedEvent(string currentTool);

    UsageLoggingEventBase CreateSessionStartedEvent(Guid userId);

    UsageLoggingEventBase CreateSessionInvalidEvent();

    /// <summary>
    /// The feedback-manager events take the sides acted on separately from the connected sides, as
    /// the two can differ, for example clearing only Left while both sides are connected.
    /// </summary>
    UsageLoggingEventBase CreateLeaveFeedbackManagerToolEvent(StrictSide[] sides, StrictSide[] connectedSides);

    UsageLoggingEventBase CreateFeedbackManagerMeasurementClearedEvent(StrictSide[] removedFromSides, string eventScope, StrictSide[] connectedSides);

    UsageLoggingEventBase CreateFeedbackMeasurementLimitAcceptedEvent(StrictSide[] sides, string eventScope, StrictSide[] connectedSides);

    UsageLoggingEventBase CreateFeedbackMeasurementStartedEvent(StrictSide[] sides, string eventScope, StrictSide[] connectedSides);

    UsageLoggingEventBase CreateDialogOpenedEvent(string dialogViewName, string sourceViewName);

    UsageLoggingEventBase CreateRealEarDataChangedEvent(string leftInput, string rightInput, string source);

    UsageLoggingEventBase CreateBcInclusionChangedEvent(bool bcInclusionValue, string source);

    UsageLoggingEventBase CreateFineTuningAssistantItemSelectionEvent(FineTuningAssistantPath fineTuningAssistantPath);

    /// <summary>
    /// Takes a jagged array, each inner array holding tone statistics entries, plus a flag for
    /// remote visits.
    /// </summary>
    UsageLoggingEventBase CreateInSituAudiometryToneStatisticsEvent(InSituAudiometryToneStatisticsEntry[][] data, bool isRemoteVisit);

    UsageLoggingEventBase CreateReprescribeSettingsEvent(ReprescribeSettingsSelectedOption selectedOption);

    UsageLoggingEventBase CreateButtonClickedEvent(string button, string view, string extraId);

    UsageLoggingEventBase CreateLaunchInfoSheetEvent(string logicalName, string fileName);

    /// <summary>
    /// Records the new and previous correlation ids together with the left and right instrument
    /// correlation ids.
    /// </summary>
    UsageLoggingEventBase CreateNewHiCorrelationIdCreatedEvent(string newCorrelationId, string oldCorrelationId, string leftHiCorrelationId, string rightHiCorrelationId);

    /// <summary>
    /// The three office-error events share the error and source strings; only the user-action
    /// variant adds the action taken.
    /// </summary>
    UsageLoggingEventBase CreateOfficeErrorUserActionTakenEvent(string officeError, string userAction, string source);

    UsageLoggingEventBase CreateOfficeErrorRetrySuccessfulEvent(string officeError, string source);

    UsageLoggingEventBase CreateOfficeErrorOccuredEvent(string officeError, string source);

    UsageLoggingEventBase CreateDemoFlexPricePointAppliedEvent(string newInternalInstrumentModel, string previousInternalInstrumentModel);

    UsageLoggingEventBase CreateSmartSpeakerModuleChangedEvent(StrictSide side);

    UsageLoggingEventBase CreateHiDisconnectedEvent(StrictSide[] sides, DisconnectionReason reason);

    /// <summary>
    /// Uses the usage-logging InstrumentStatus aliased above, so each side is NoInstrument,
    /// Simulated or Connected.
    /// </summary>
    UsageLoggingEventBase CreateHiConnectedSidesChangedEvent(InstrumentStatus leftInstrumentStatus, InstrumentStatus rightInstrumentStatus);

    UsageLoggingEventBase CreateDemoFlexPricePointMismatchDetectedEvent(InstrumentKey leftSelectInstrument, InstrumentKey rightSelectInstrument);

    UsageLoggingEventBase CreateDemoFlexIsInstrumentInFirmwareUpdateProcessDetectedEvent();

    UsageLoggingEventBase CreateDemoFlexFirmwarePackageProgrammingFailedEvent(UpgradeError upgradeError);

    UsageLoggingEventBase CreateFittingSoftwareInstalledEvent(string installationMediaType, string installedWebView2Version);

    UsageLoggingEventBase CreateConflictResolutionSourceEvent(SettingSelection settingsSource, bool isDemoFlex);

    UsageLoggingEventBase CreateSelectFamilyCommandInvokedEvent(string family, string previousFamily, HearingInstrumentStatus leftInstrumentStatus, HearingInstrumentStatus rightInstrumentStatus);

    UsageLoggingEventBase CreateClientDatabaseSummaryEvent(Events.DatabaseKind databaseKind, int numClients);

    /// <summary>
    /// Both firmware-mismatch events take per-side demo flags and internal models; the upgraded
    /// variant replaces each side's single version with an old and updated version pair.
    /// </summary>
    public UsageLoggingEventBase CreateDemoFlexFirmwareVersionMismatchEvent(
        Sideable<bool> areDemoFlexInstruments,
        Sideable<string> internalInstrumentModels,
        Sideable<string> firmwareVersions);

    UsageLoggingEventBase CreateDemoFlexFirmwareVersionMismatchFirmwareUpgradedEvent(
        Sideable<bool> areDemoFlexInstruments,
        Sideable<string> internalInstrumentModels,
        Sideable<(string OldFirmwareVersion, string UpdatedFirmwareVersion)> firmwareVersions);

    /// <summary>
    /// Createds the work area event.
    /// </summary>
    /// <param name="displayHwResolution">The display hardware resolution.</param>
    /// <param name="displayScale">The display scale.</param>
    /// <param name="fswSize">The full screen window size.</param>
    /// <param name="wasFswMaximized">Whether the full screen window was maximized.</param>
    UsageLoggingEventBase CreateWorkAreaEvent((int Width, int Height) displayHwResolution, double displayScale, (int Width, int Height) fswSize, bool wasFswMaximized);
}

/// <summary>
/// Members take implicit values 0 to 4 in declaration order, Imported being 0 and Measured 4, so
/// any code storing the number rather than the name depends on this order.
/// </summary>
public enum RealEarDataLoggingOrigin
{
    Imported,
    FittingSoftware,
    Predicted,
    // 179's RECD/REUG screens log these names
    ImportedFromRem,
    Measured,
}

/// <summary>
/// These methods return void, so unlike the factory no event object is handed back to the caller.
/// </summary>
public interface IVerifitUsageLogging
{
    void LogVerifitLaunch(bool isSimulated);

    void LogVerifitPrintReport(string report, string sourceName);

    /// <summary>
    /// Takes the new value as a string for every setting, so the caller formats it before the call.
    /// </summary>
    void LogVerifitSettingsChange(VerifitSetting setting, string value);

    void LogVerifitStepChanged(string stepViewName);
}

public enum VerifitSetting
{
    MeasurementMethod,
    SignalType,
    Rationale,
    Recd
}
