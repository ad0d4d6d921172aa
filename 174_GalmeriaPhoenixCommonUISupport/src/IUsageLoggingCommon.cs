/*
 * Records usage events: help and external tool use, tool changes, button clicks, office errors
 * with their retries and user actions, hearing instrument disconnects and connected sides,
 * DemoFlex price point, wizard and firmware events, and the screen work area. Each method takes
 * the event's data and returns nothing.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

namespace Galmeria.Phoenix.CommonUI.Support;

public interface IUsageLoggingCommon
{
    void LogHelpData(string fileName, string section);

    void LogExternalTool(string toolName);

    void BcInclusionChanged(bool bcInclusionValue, Galmeria.Phoenix.CommonUI.Support.AudiogramSupport.BcInclusionSource source);

    void LogFineTuningAssistantItemSelected(FineTuningAssistantPath fineTuningAssistantPath);

    void ButtonClicked(string button, string view, string extraId);

    void LaunchInfoSheet(string logicalName, string fileName);

    void FeedbackMeasurementCleared(StrictSide[] sides, string eventScope);

    void LogToolChangedEvent(string toolName);

    /// <summary>
    /// The data is jagged, an array of entry arrays, and isRemoteVisit marks a remote visit.
    /// </summary>
    void LogInSituAudiometryToneStatisticsEvent(InSituAudiometryToneStatisticsEntry[][] data, bool isRemoteVisit);

    void OfficeErrorUserActionTaken(string officeError, string userAction, string source);

    void OfficeErrorRetrySuccessful(string officeError, string source);

    void OfficeErrorOccured(string officeError, string source);

    void DemoFlexPricePointApplied(string newInternalInstrumentModel, string previousInternalInstrumentModel);

    void LogDemoFlexWizardOpened();

    void LogDemoFlexWizardForceOpened();

    /// <summary>
    /// The disconnect reason and the instrument statuses below come from the UsageLogging namespace
    /// and are written fully qualified.
    /// </summary>
    void LogHiDisconnect(StrictSide[] sides, Galmeria.Phoenix.UsageLogging.DisconnectionReason reason);

    void LogDemoFlexPricePointMismatchDetected(InstrumentKey leftSelectInstrument, InstrumentKey rightSelectInstrument);

    void LogDemoFlexFirmwarePackageProgrammingFailedEvent(UpgradeError upgradeError);

    void LogConflictResolutionSource(SettingSelection settingsSource, bool isDemoFlex);

    void LogDemoFlexIsInstrumentInFirmwareUpdateProcessDetected();

    void LogCommandSelectFamilyInvoked(string family, string previousFamily, Galmeria.Phoenix.UsageLogging.HearingInstrumentStatus leftInstrumentStatus, Galmeria.Phoenix.UsageLogging.HearingInstrumentStatus rightInstrumentStatus);

    void LogHiConnectedSidesChanged(Galmeria.Phoenix.UsageLogging.InstrumentStatus leftInstrumentStatus, Galmeria.Phoenix.UsageLogging.InstrumentStatus rightInstrumentStatus);

    void LogDemoFlexFirmwareVersionMismatch(Sideable<bool> areDemoFlexInstruments, Sideable<string> internalInstrumentModels, Sideable<string> firmwareVersions);

    /// <summary>
    /// For each side, firmwareVersions holds a named tuple with the version Before and After the
    /// upgrade, next to the DemoFlex flag and the internal model.
    /// </summary>
    void LogDemoFlexFirmwareVersionMismatchFirmwareUpgraded(Sideable<bool> areDemoFlexInstruments, Sideable<string> internalInstrumentModels, Sideable<(string Before, string After)> firmwareVersions);

    /// <summary>
    /// Both sizes are (Width, Height) tuples. For example, a 1920 by 1080 display at scale 1.5 with
    /// the fsw maximized passes (1920, 1080), 1.5, the fsw size, and true.
    /// </summary>
    void LogWorkArea((int Width, int Height) displayHwResolution, double displayScale, (int Width, int Height) fswSize, bool isFswMaximized);
}
