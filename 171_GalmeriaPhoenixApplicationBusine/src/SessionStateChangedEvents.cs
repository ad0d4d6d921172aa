using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    public class FirmwareUpgradeAvailabilityChangedEvent : PhoenixEvent<FirmwareUpgradeAvailabilityChangedEvent>
    {
        /// <summary>
        /// Raised per side. OneSideUpdatePossible tells the UI whether it may offer to update a
        /// single side.
        /// </summary>
        public string? FittingSessionId { get; set; }
        public StrictSide Side { get; set; }
        public string? SerialNumber { get; set; }
        public bool IsOfflineUpdate { get; set; }
        public string? ReleaseNotes { get; set; }
        /// <summary>
        /// PackageAvailable can be false while Version and ReleaseNotes are null.
        /// </summary>
        public bool PackageAvailable { get; set; }
        public string? Version { get; set; }
        public bool OneSideUpdatePossible { get; set; }
    }

    public class FirmwareUpgradePackageRemovedEvent : PhoenixEvent<FirmwareUpgradePackageRemovedEvent>
    {
        public string? FittingSessionId { get; set; }
        public StrictSide Side { get; set; }
    }

    // For upgrade session updates
    /// <summary>
    /// New hearing instrument is detected for upgrading or an already detected one is not anymore detected.
    /// </summary>
    public class InstrumentDetectionStatusChangedEvent : PhoenixEvent<InstrumentDetectionStatusChangedEvent>
    {
        /// <summary>
        /// Status tells subscribers whether the instrument appeared or went away, so one event type
        /// covers both directions.
        /// </summary>
        public string? UpgradeSessionId { get; set; }
        public string? DetectId { get; set; }
        public DetectionStatus Status { get; set; }
        /// <summary>
        /// Both the outer Sideable and each per-side entry are nullable, so a side that was not
        /// detected can come through as null.
        /// </summary>
        public Sideable<BusinessLogic.FirmwareUpgrade.HiDetectionData?>? DetectedHIs { get; set; }
    }

    /// <summary>
    /// The upgrade for instrument is cancelled because of an error or user initiated action. 
    /// After this event returns, there is no more FW upgrade running and the state of the UI should be changed to initial FW upgrade state.
    /// </summary>
    public class InstrumentUpgradeAbortedEvent : PhoenixEvent<InstrumentUpgradeAbortedEvent>
    {
        public string? UpgradeSessionId { get; set; }
        public string? DetectId { get; set; }
        /// <summary>
        /// Subscribers should reset the UI to the initial upgrade state whatever the reason is.
        /// </summary>
        public UpgradeAbortionReason UpgradeAbortionReason { get; set; }
    }

    /// <summary>
    /// Event to inform the user that the ongoing upgrade operation is long and the user
    /// should not turn off the HI until upgrade is completed.
    /// The purpose of this event is to inform user about cloud status after a long upgrade procedure.
    /// </summary>
    public class InstrumentUpgradeCloudCommunicationOccurredEvent : PhoenixEvent<InstrumentUpgradeCloudCommunicationOccurredEvent>
    {
        public string? UpgradeSessionId { get; set; }
        public string? DetectId { get; set; }
        public StrictSide Side { get; set; }
        public string? SerialNumber { get; set; }
    }

    /// <summary>
    /// Upgrade for a hearing instrument failed for the reason given in event.
    /// </summary>
    public class InstrumentUpgradeErrorEvent : PhoenixEvent<InstrumentUpgradeErrorEvent>
    {
        public string? UpgradeSessionId { get; set; }
        public string? DetectId { get; set; }
        public StrictSide Side { get; set; }
        public string? SerialNumber { get; set; }
        /// <summary>
        /// Identifies the instrument by DetectId, Side and SerialNumber, so an error can be matched
        /// to one instrument.
        /// </summary>
        public UpgradeError Error { get; set; }
    }

    /// <summary>
    /// Upgrade for a hearing instrument started
    /// </summary>
    public class InstrumentUpgradeStartEvent : PhoenixEvent<InstrumentUpgradeStartEvent>
    {
        public string? UpgradeSessionId { get; set; }
        public string? DetectId { get; set; }
        public StrictSide Side { get; set; }
    }

    /// <summary>
    /// Upgrade for a hearing instrument succeeded and for the cloud product hearing instrument upgrade also bonding lists were restored successfully.
    /// </summary>
    public class InstrumentUpgradeSucceededEvent : PhoenixEvent<InstrumentUpgradeSucceededEvent>
    {
        public string? UpgradeSessionId { get; set; }
        public string? DetectId { get; set; }
        public StrictSide Side { get; set; }
        public string? SerialNumber { get; set; }
        public string? NewVersion { get; set; }
        /// <summary>
        /// Subscribers need to check BondingListRestoreStatus separately to know the restore
        /// outcome.
        /// </summary>
        public BondingListRestoreStatus BondingListRestoreStatus { get; set; }
    }

    // For FirmwareUpgradeProvider session updates
    public class UpgradeFirmwareCompletedEvent : PhoenixEvent<UpgradeFirmwareCompletedEvent>
    {
        public string? FittingSessionId { get; set; }
        public ProgrammingMediumDevice ProgrammingMediumDevice { get; set; }
        /// <summary>
        /// Result is a bare bool. This event carries no error detail.
        /// </summary>
        public bool Result { get; set; }
    }

    public class UpgradeFirmwareProgressEvent : PhoenixEvent<UpgradeFirmwareProgressEvent>
    {
        public string? FittingSessionId { get; set; }
        public ProgrammingMediumDevice ProgrammingMediumDevice { get; set; }
        /// <summary>
        /// Progress is an int with no range enforced here.
        /// </summary>
        public int Progress { get; set; }
    }

    public class UpgradeFirmwareStartedEvent : PhoenixEvent<UpgradeFirmwareStartedEvent>
    {
        public string? FittingSessionId { get; set; }
        public ProgrammingMediumDevice ProgrammingMediumDevice { get; set; }
    }

    /// <summary>
    /// InfoMessage is free text for display and may be null.
    /// </summary>
    public class HiStateUtlOperationFailedEvent : PhoenixEvent<HiStateUtlOperationFailedEvent>
    {
        public string? FittingSessionId { get; set; }
        public StrictSide Side { get; set; }
        public string? InfoMessage { get; set; }
    }
    
    public class IncompatibleProgramsResolvedEvent : PhoenixEvent<IncompatibleProgramsResolvedEvent>
    {
        public string? FittingSessionId { get; set; }
    }

    public class IndicatorDemoCompletedEvent : PhoenixEvent<IndicatorDemoCompletedEvent>
    {
        public string? FittingSessionId { get; set; }

        /// <summary>
        /// Side the demo was ongoing on.
        /// </summary>
        public StrictSide Side { get; set; }

        /// <summary>
        /// Id of indicator, demo has completed.
        /// </summary>
        public string? IndicatorId { get; set; }
        /// <summary>
        /// IsVisual separates a visual indicator demo from a non-visual one with the same
        /// IndicatorId.
        /// </summary>
        public bool IsVisual { get; set; }
    }

    public class IndicatorDemoStartedEvent : PhoenixEvent<IndicatorDemoStartedEvent>
    {
        public string? FittingSessionId { get; set; }

        /// <summary>
        /// Side the demo was started on.
        /// </summary>
        public StrictSide Side { get; set; }

        /// <summary>
        /// Id of indicator, demo for whom has been started.
        /// </summary>
        public string? IndicatorId { get; set; }
        /// <summary>
        /// Paired with IndicatorDemoCompletedEvent by Side and IndicatorId, so both should carry
        /// the same values.
        /// </summary>
        public bool IsVisual { get; set; }
    }

    public class InstrumentLoggingDataReadyEvent : PhoenixEvent<InstrumentLoggingDataReadyEvent>
    {
        public string? FittingSessionId { get; set; }
    }

    public class InstrumentToUpdateDetectedOnWrongSideEvent : PhoenixEvent<InstrumentToUpdateDetectedOnWrongSideEvent>
    {
        public string? UpgradeSessionId { get; set; }
        public string? DetectId { get; set; }
    }

    /// <summary>
    /// Reports both added and removed mediums, so subscribers can update incrementally. Both arrays
    /// are null until assigned.
    /// </summary>
    public class AvailableCommunicationMediumsChangedEvent : PhoenixEvent<AvailableCommunicationMediumsChangedEvent>
    {
        public ProgrammingMediumDevice[] AvailableCommunicationMediums { get; set; }
        public ProgrammingMediumDevice[] RemovedCommunicationMediums { get; set; }
    }

    public class AvailableMediumsChangedEvent : PhoenixEvent<AvailableMediumsChangedEvent>
    {
        /// <summary>
        /// Gives mediums as plain strings, while AvailableCommunicationMediumsChangedEvent uses
        /// ProgrammingMediumDevice.
        /// </summary>
        public string[]? AvailableMediums { get; set; }
    }

    public class CommunicationMediumSpeedChangedEvent : PhoenixEvent<CommunicationMediumSpeedChangedEvent>
    {
        /// <summary>
        /// Keyed by a medium session rather than a fitting session.
        /// </summary>
        public string? MediumSessionId { get; set; }
        public BusinessLogic.CommunicationMedium MediumName { get; set; }
        public bool IsHighSpeed { get; set; }
    }

    public class MediumDetectedEvent : PhoenixEvent<MediumDetectedEvent>
    {
        public string? FittingSessionId { get; set; }
        public ProgrammingMediumDevice ProgrammingMediumDevice { get; set; }
    }

    public class MediumDetectionAbortedEvent : PhoenixEvent<MediumDetectionAbortedEvent>
    {
        public string? FittingSessionId { get; set; }
    }

    public class MediumDetectionCompletedEvent : PhoenixEvent<MediumDetectionCompletedEvent>
    {
        public string? FittingSessionId { get; set; }
    }

    public class MediumDetectionErrorEvent : PhoenixEvent<MediumDetectionErrorEvent>
    {
        public string? FittingSessionId { get; set; }
        public MediumDetectionErrorInfo? ErrorInfo { get; set; }
    }

    public class MediumDetectionStartedEvent : PhoenixEvent<MediumDetectionStartedEvent>
    {
        public string? FittingSessionId { get; set; }
    }

    public class MediumDisconnectedEvent : PhoenixEvent<MediumDisconnectedEvent>
    {
        public string? FittingSessionId { get; set; }
        /// <summary>
        /// Indicates if the communication medium was connected when user abort medium connection operation.
        /// </summary>
        public bool MediumConnectionExisted { get; set; }
    }

    /// <summary>
    /// Available communication mediums are refreshed
    /// </summary>
    public class RequestAvailableMediumsCompletedEvent : PhoenixEvent<RequestAvailableMediumsCompletedEvent>
    {
        public string? FittingSessionId { get; set; }
        /// <summary>
        /// Gives the full refreshed list, not the changes, so subscribers replace their list. The
        /// array is null until assigned.
        /// </summary>
        public ProgrammingMediumDevice[] AvailableMediums { get; set; }
    }

    public class MuteStatusChangedEvent : PhoenixEvent<MuteStatusChangedEvent>
    {
        public string? FittingSessionId { get; set; }
        public StrictSide Side { get; set; }
        public bool Muted { get; set; }
    }

    public class PlayingSpottingBeepsCompletedEvent : PhoenixEvent<PlayingSpottingBeepsCompletedEvent>
    {
        public string? FittingSessionId { get; set; }
        /// <summary>
        /// CommunicationChannel is free text and may be null.
        /// </summary>
        public string? CommunicationChannel { get; set; }
    }

    /// <summary>
    /// Applies to the selected side.
    /// </summary>
    public class SmartSpeakerModuleChangedBinauralEvent : PhoenixEvent<SmartSpeakerModuleChangedBinauralEvent>
    {
        public string? FittingSessionId { get; set; }
        /// <summary>
        /// Despite the summary naming a single side, Sides is an array, so it can hold more than
        /// one side.
        /// </summary>
        public StrictSide[] Sides { get; set; }
    }

    public class SmartSpeakerModuleChangedEvent : PhoenixEvent<SmartSpeakerModuleChangedEvent>
    {
        public string? FittingSessionId { get; set; }
        public StrictSide Side { get; set; }
    }

    public class DataLoggingConsentEvent : PhoenixEvent<DataLoggingConsentEvent>
    {
        public string? FittingSessionId { get; set; }
        public string? NotificationId { get; set; }
    }

    /// <summary>
    /// Carries no payload and no session id, so it applies to every subscriber.
    /// </summary>
    public class DataLoggingRequerySuggestedEvent : PhoenixEvent<DataLoggingRequerySuggestedEvent>
    {
    }

    public class DataLoggingSelectionChangedEvent : PhoenixEvent<DataLoggingSelectionChangedEvent>
    {
    }

    public class EndUserSettingsChangedEvent : PhoenixEvent<EndUserSettingsChangedEvent>
    {
        public string? FittingSessionId { get; set; }
        public string? SettingName { get; set; }
        public string? UnitName { get; set; }
        /// <summary>
        /// NewValue is a nullable Sideable of nullable strings, and Sides lists the sides that
        /// changed. Subscribers should use Sides to tell which entries matter.
        /// </summary>
        public Sideable<string?>? NewValue { get; set; }
        public StrictSide[] Sides { get; set; }
    }

    public class FeedbackIndicatorChangedEvent : PhoenixEvent<FeedbackIndicatorChangedEvent>
    {
        public string? FittingSessionId { get; set; }
        /// <summary>
        /// Indicates a feedback risk key. The value will post, empty or null string value.
        /// Empty indicates that there is no feedback on any side.
        /// </summary>
        public string? RiskKey { get; set; }
        /// <summary>
        /// The risk key depends on Side, but per the doc above an empty key means no feedback on
        /// either side.
        /// </summary>
        public StrictSide Side { get; set; }
    }

    public class FeedbackLimitWarningEvent : PhoenixEvent<FeedbackLimitWarningEvent>
    {
        public string? FittingSessionId { get; set; }
        /// <summary>
        /// Both this event and MeasuredFeedbackLimitRemovedEvent use a nullable per-side flag.
        /// </summary>
        public Sideable<bool>? Sides { get; set; }
    }

    public class FeedbackMeasurementAbortedEvent : PhoenixEvent<FeedbackMeasurementAbortedEvent>
    {
        public string? FittingSessionId { get; set; }
    }

    public class FeedbackMeasurementFinishedEvent : PhoenixEvent<FeedbackMeasurementFinishedEvent>
    {
        public string? FittingSessionId { get; set; }
        /// <summary>
        /// Results is null until assigned. Check it before iterating.
        /// </summary>
        public BusinessLogic.FeedbackMeasurementManager.MeasurementResult[] Results { get; set; }
    }

    public class FeedbackMeasurementOperationCompletedEvent : PhoenixEvent<FeedbackMeasurementOperationCompletedEvent>
    {
        public string? FittingSessionId { get; set; }
        /// <summary>
        /// Feedback measurement manager operation name.
        /// </summary>
        public string? OperationName { get; set; }
        /// <summary>
        /// Side the completed operation was ongoing.
        /// </summary>
        public StrictSide[]? Sides { get; set; }
        /// <summary>
        /// OperationFailed is the only outcome given here, with no failure detail.
        /// </summary>
        public bool OperationFailed { get; set; }
    }

    public class FeedbackMeasurementStateChangedEvent : PhoenixEvent<FeedbackMeasurementStateChangedEvent>
    {
        public string? FittingSessionId { get; set; }
        public BusinessLogic.FeedbackMeasurementManager.MeasurementState State { get; set; }
    }

    public class MeasuredFeedbackLimitRemovedEvent : PhoenixEvent<MeasuredFeedbackLimitRemovedEvent>
    {
        public string? FittingSessionId { get; set; }
        public Sideable<bool>? Sides { get; set; }
    }
}
