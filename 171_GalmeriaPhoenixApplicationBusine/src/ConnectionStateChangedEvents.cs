using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.BusinessLogic.SessionManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// EvtenoInfo is nullable, so subscribers must handle an event that has no info attached.
    /// </summary>
    public class EvtenoStatusEvent : PhoenixEvent<EvtenoStatusEvent>
    {
        public string? FittingSessionId { get; set; }
        public EvtenoInfo? EvtenoInfo { get; set; }
    }

    /// <summary>
    /// Sides has no initializer and is null until assigned. It is not a Sideable like the history
    /// event below.
    /// </summary>
    public class BatteryReplacedEvent : PhoenixEvent<BatteryReplacedEvent>
    {
        public string? FittingSessionId { get; set; }
        public StrictSide[] Sides { get; set; }
    }

    /// <summary>
    /// Uses Sideable&lt;bool&gt; to give a per-side flag, whereas BatteryReplacedEvent uses a side
    /// array.
    /// </summary>
    public class BatteryReplacementHistoryChangedEvent : PhoenixEvent<BatteryReplacementHistoryChangedEvent>
    {
        public string? FittingSessionId { get; set; }
        public Sideable<bool> Sides { get; set; }
    }

    /// <summary>
    /// Status is a Sideable value, so one event reports both sides at once.
    /// </summary>
    public class BatteryStatusChangedEvent : PhoenixEvent<BatteryStatusChangedEvent>
    {
        public string? FittingSessionId { get; set; }
        public Sideable<BatteryStatus> Status { get; set; }
    }

    public class SaveBatteryReplacementErrorEvent : PhoenixEvent<SaveBatteryReplacementErrorEvent>
    {
        public string? FittingSessionId { get; set; }
    }

    public class ChildSafetyApplicableEvent : PhoenixEvent<ChildSafetyApplicableEvent>
    {
        public string? FittingSessionId { get; set; }
    }

    /// <summary>
    /// Subscribers can use AnyReplacementCandidates to choose between offering another instrument
    /// and reporting a plain failure.
    /// </summary>
    public class AutoConnectFailedEvent : PhoenixEvent<AutoConnectFailedEvent>
    {
        public string? FittingSessionId { get; set; }
        public bool AnyReplacementCandidates { get; set; }
    }

    /// <summary>
    /// Backup of bonding lists of detected device was failed. The update will be aborted.
    /// </summary>
    public class BondingListBackupFailedEvent : PhoenixEvent<BondingListBackupFailedEvent>
    {
        /// <summary>
        /// Keyed by upgrade session and DetectId rather than by fitting session, like the other
        /// upgrade events.
        /// </summary>
        public string? UpgradeSessionId { get; set; }
        public string? DetectId { get; set; }
        public bool Rechargeable { get; set; }
    }

    public class BondingListChangedEvent : PhoenixEvent<BondingListChangedEvent>
    {
        public string? FittingSessionId { get; set; }
        /// <summary>
        /// A null list and an empty list are different values here. Subscribers should not treat
        /// them as the same.
        /// </summary>
        public BleConnectivityDevice[]? BondingList { get; set; }
    }

    public class CommunicationErrorEvent : PhoenixEvent<CommunicationErrorEvent>
    {
        public string? FittingSessionId { get; set; }
        public CommunicationErrorInfo? ErrorInfo { get; set; }
    }

    public class ConnectCompletedEvent : PhoenixEvent<ConnectCompletedEvent>
    {
        public string? FittingSessionId { get; set; }
    }

    /// <summary>
    /// Carries both sides at once. The value itself may be null.
    /// </summary>
    public class ConnectionStatusChangedEvent : PhoenixEvent<ConnectionStatusChangedEvent>
    {
        public string? FittingSessionId { get; set; }
        public Sideable<ConnectInfo>? ConnectionInfo { get; set; }
    }

    public class DetectionCompletedEvent : PhoenixEvent<DetectionCompletedEvent>
    {
        public string? FittingSessionId { get; set; }
        /// <summary>
        /// Tells subscribers whether detection ran with auto-connect. They can use it to decide
        /// whether to wait for a connect result.
        /// </summary>
        public bool WasDetectingWithAutoConnect { get; set; }
    }

    public class DetectionStartedEvent : PhoenixEvent<DetectionStartedEvent>
    {
        public string? FittingSessionId { get; set; }
        public DetectSessionInfo? DetectSessionInfo { get; set; }
    }

    /// <summary>
    /// Hearing instrument detected and Universal Detect connection created. 
    /// After this the client should create and start a TransferSettingsSession.
    /// </summary>
    public class InstrumentDetectedEvent : PhoenixEvent<InstrumentDetectedEvent>
    {
        public string? FittingSessionId { get; set; }
        public DetectInformation? DetectedInstrument { get; set; }
    }

    /// <summary>
    /// A right or left hearing instrument with corrupted firmware is detected and the firmware needs to be upgraded (using the corresponding instrument's firmware or using the rescue file firmware)
    /// </summary>
    public class InstrumentWithCorruptedFirmwareDetectedEvent : PhoenixEvent<InstrumentWithCorruptedFirmwareDetectedEvent>
    {
        public string? FittingSessionId { get; set; }
    }

    /// <summary>
    /// Activation dongle or other peripheral device has been detected.
    /// If device is not found in the bonding list, the device's serial number is not shown.
    /// </summary>
    public class DeviceDetectedEvent : PhoenixEvent<DeviceDetectedEvent>
    {
        /// <summary>
        /// Device is a non-nullable property with no initializer, so it holds its type's default
        /// until set.
        /// </summary>
        public string? UpgradeSessionId { get; set; }
        public StreamingDevice Device { get; set; }
    }

    public class DeviceLabelChangedEvent : PhoenixEvent<DeviceLabelChangedEvent>
    {
        public string? FittingSessionId { get; set; }
        public Sideable<string?> DeviceLabels { get; set; }
    }

    /// <summary>
    /// Activation dongle or other peripheral device has been disconnected.
    /// </summary>
    public class DeviceRemovedEvent : PhoenixEvent<DeviceRemovedEvent>
    {
        public string? UpgradeSessionId { get; set; }
        /// <summary>
        /// The serial number is an int here, while the instrument upgrade events carry it as a
        /// string.
        /// </summary>
        public int SerialNumber { get; set; }
    }

    /// <summary>
    /// Status gives the outcome, so one finished event covers both success and failure.
    /// </summary>
    public class DeviceUpgradeFinishedEvent : PhoenixEvent<DeviceUpgradeFinishedEvent>
    {
        public string? UpgradeSessionId { get; set; }
        public int SerialNumber { get; set; }
        public DeviceUpgradeStatus Status { get; set; }
    }

    public class DeviceUpgradeLatencyEvent : PhoenixEvent<DeviceUpgradeLatencyEvent>
    {
        public string? UpgradeSessionId { get; set; }
        public bool LatencyOccurred { get; set; }
    }

    /// <summary>
    /// Provides device upgrade progress information.
    /// </summary>
    public class DeviceUpgradeProgressEvent : PhoenixEvent<DeviceUpgradeProgressEvent>
    {
        public string? UpgradeSessionId { get; set; }
        public int SerialNumber { get; set; }
        /// <summary>
        /// Nothing here limits PercentDone to 0..100, and TimeRemaining may be TimeSpan.Zero.
        /// </summary>
        public int PercentDone { get; set; }
        public TimeSpan TimeRemaining { get; set; }
    }

    /// <summary>
    /// General or a binaural disconnect started. 
    /// Only set to DisconnectStarted on the sides that are disconnecting. 
    /// There is a corresponding ConnectionStatusChangedEvent with connection status DisconnectCompleted when the disconnect ends.
    /// </summary>
    public class DisconnectingStartedEvent : PhoenixEvent<DisconnectingStartedEvent>
    {
        public string? FittingSessionId { get; set; }
        /// <summary>
        /// Uses the same payload shape as ConnectionStatusChangedEvent, so both can share handling
        /// code.
        /// </summary>
        public Sideable<ConnectInfo>? ConnectionInfo { get; set; }
    }

    /// <summary>
    /// Event to note the result of applying a change in price point to a hearing instrument
    /// </summary>
    public class PricePointAppliedEvent : PhoenixEvent<PricePointAppliedEvent>
    {
        public string? FittingSessionId { get; set; }
        public StrictSide Side { get; set; }
        /// <summary>
        /// Success and Result are independent fields. Subscribers should check Result for the
        /// detailed outcome.
        /// </summary>
        public bool Success { get; set; }
        public string? InternalInstrumentModel { get; set; }
        public BusinessLogic.DemoFlex.PackageRequestResult Result { get; set; }
    }

    /// <summary>
    /// Event to note the result of successfully upgrading a hearing instrument
    /// for purposes of price point change
    /// </summary>
    public class PricePointChangeSucceededEvent : PhoenixEvent<PricePointChangeSucceededEvent>
    {
        /// <summary>
        /// Keyed by UpgradeSessionId because it is raised from the upgrade flow, not the fitting
        /// flow.
        /// </summary>
        public string? UpgradeSessionId { get; set; }
        public string? DetectId { get; set; }
        public StrictSide Side { get; set; }
        public string? NewInternalInstrumentModel { get; set; }
        /// <summary>
        /// Carries both the new and the previous model, so a subscriber can report the change
        /// without keeping its own state.
        /// </summary>
        public string? PreviousInternalInstrumentModel { get; set; }
    }

    public class PricePointsAvailabilityChangedEvent : PhoenixEvent<PricePointsAvailabilityChangedEvent>
    {
        public string? FittingSessionId { get; set; }
        public StrictSide Side { get; set; }
        /// <summary>
        /// PricePoints may be null. Result holds the request outcome that applies in that case.
        /// </summary>
        public BusinessLogic.DemoFlex.PricePointDetails[]? PricePoints { get; set; }
        public BusinessLogic.DemoFlex.PackageRequestResult Result { get; set; }
    }

    public class TrialPeriodChangedEvent : PhoenixEvent<TrialPeriodChangedEvent>
    {
        public string? FittingSessionId { get; set; }
        public StrictSide Side { get; set; }
        /// <summary>
        /// Result carries the outcome of the operation and Reason the cause of the change. The two
        /// are set separately.
        /// </summary>
        public BusinessLogic.DemoFlex.TrialPeriodOperationResult Result { get; set; }
        public BusinessLogic.DemoFlex.TrialPeriodChangeReason Reason { get; set; }
    }
}
