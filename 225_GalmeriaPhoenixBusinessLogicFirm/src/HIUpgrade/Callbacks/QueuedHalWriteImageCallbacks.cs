/*
 * Handles image-write callbacks from the hardware layer for an upgrade session and restores
 * bonding lists once the upgrade is done. Errors and status changes are queued through the base
 * class. A Completed status marks the instrument successful and calls CompletedAction. After the
 * base usage event, CompletedAction tries RestoreBondings. RestoreBondings waits until no
 * instrument is still mid-upgrade, then starts a detection in UpgradeRestore mode. Its callbacks
 * restore the bonding list for the successfully upgraded sides. Each restored side then ends in
 * BondingListRestored, which records the status, registers the upgrade as ended and raises success
 * to the UI.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;
using Galmeria.Phoenix.BusinessLogic.DeviceUpdate;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.HIConnection;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.Callbacks;

internal class QueuedHalWriteImageCallbacks : UpgradeCallbacksBase, IWriteImageCallbacks
{
    /// <summary>
    /// Restores the bonding list for the upgraded sides once detection after the upgrade has run.
    /// </summary>
    private readonly IBondingListBackupManager bondingListBackupManager;
    /// <summary>
    /// Starts the detection that leads to the bonding-list restore.
    /// </summary>
    private readonly IHIConnectionManager hiConnectionManager;
    /// <summary>
    /// Registers each side's upgrade as ended (by port) or failed (by side).
    /// </summary>
    private readonly IUpgradeDataProvider dataProvider;
    /// <summary>
    /// Handed on to the detection callbacks built in RestoreBondings.
    /// </summary>
    private readonly IConverters converters;

    public QueuedHalWriteImageCallbacks(string hiUpgradeSessionId, string detectId, IHiFirmwareUpgradeCallbacks uiCallbacks,
        IBondingListBackupManager bondingListBackupManager,
        IHiUpgradeSessionStorage upgradeSessionStorage,
        IHIConnectionManager hiConnectionManage,
        IActionQueue actionQueue,
        IQueryHipcModel queryHipcModel,
        IApplicationUsageLogging usageLogging,
        IUpgradeDataProvider dataProvider,
        ILogging logger,
        IConverters converters)
        : base(
              hiUpgradeSessionId,
              detectId,
              uiCallbacks,
              upgradeSessionStorage,
              actionQueue,
              queryHipcModel,
              usageLogging,
              logger)
    {
        // The constructor parameter is spelled hiConnectionManage; it is stored here as
        // hiConnectionManager.
        this.bondingListBackupManager = bondingListBackupManager;
        this.hiConnectionManager = hiConnectionManage;
        this.dataProvider = dataProvider;
        this.converters = converters;
    }

    /// <summary>
    /// Hands the error to the base UpdateError, which queues UpdateErrorAction to mark the side
    /// completed and raise the error to the UI.
    /// </summary>
    public void WriteImageError(string sessionId, string port, string errorId, string infoMessage)
    {
        UpdateError(sessionId, port, errorId, infoMessage);
    }

    public void WriteImageStatusChanged(string sessionId, string port, UpdateStatus status)
    {
        string message = string.Create(System.Globalization.CultureInfo.InvariantCulture,
            $"HAL callback: event->{nameof(IWriteImageCallbacks)}.{nameof(IWriteImageCallbacks.WriteImageStatusChanged)}, " +
            $"mediumConnectionId->{sessionId}, " +
            $"status->{status}");

        // The status is passed on by name. StatusChangedAction parses that name into UpgradeStatus
        // and logs and drops any name that is not a member.
        EnsureMediumConnectionAndQueueAction(
            sessionId,
            message,
            () => StatusChangedAction(port, status.ToString()),
            nameof(IWriteImageCallbacks.WriteImageStatusChanged));
    }

    public void WriteImageProgressChanged(string sessionId, string port, int progress)
    {
        // Do nothing!
    }

    /// <summary>
    /// Called after every Completed side. It goes on only when no bonding restore is in progress
    /// and every instrument has either never started or already completed.
    /// </summary>
    protected void RestoreBondings(HiUpgradeSession hiUpgradeSession)
    {
        bool restoreBondingList = false;

        var instruments = hiUpgradeSession.Instruments.AsEnumerable().ToArray();

        if (hiUpgradeSession.HasRestoreBondingListStarted == false)
        {
            // Example: the left side has completed while the right is still upgrading, so nothing
            // happens yet; the right side's later Completed call finds every instrument done and
            // starts the restore.
            if (instruments.All(i => !i.IsUpgradeStarted || i.IsUpgradeCompleted))
            {
                restoreBondingList = true;
                hiUpgradeSession.HasRestoreBondingListStarted = true;
            }

            // If every instrument completed and none succeeded, no restore or detection is
            // started.
            if (instruments.All(i => i.IsUpgradeCompleted is true && i.IsUpgradeSuccess is false))
            {
                restoreBondingList = false;
            }
        }

        if (restoreBondingList)
        {
            // we only wish to detect again if the device is successfully upgraded
            // and has not already been detect completed or failed
            hiUpgradeSession.HasHalDetectionCompleted = false;
            hiUpgradeSession.HasHalDetectionFailed = false;

            // Only sides whose upgrade succeeded get their bonding list restored; a failed side is
            // left out of the detection callbacks.
            StrictSide[] sidesToRestore = instruments
                .Where(i => i.IsUpgradeSuccess)
                .Select(i => i.DetectedInstrument.Side)
                .ToArray();

            // The delegate runs when the detection after the upgrade is ready. It restores the
            // bonding list inside the given session transaction and reports each side's result to
            // BondingListRestored.
            var detectAfterUpgradeCallbacks = new DetectAfterUpgradeCallbacks(
                HiUpgradeSessionId,
                DetectId,
                sidesToRestore,
                async (hiUpgradeSessionTransaction, sidesToRestore) =>
                {
                    await bondingListBackupManager.RestoreBondingList(
                            hiUpgradeSessionTransaction,
                            sidesToRestore,
                            bondingListRestoreStatus =>
                               BondingListRestored(hiUpgradeSessionTransaction, bondingListRestoreStatus))
                        .ConfigureAwait(false);
                },
                UICallbacks,
                UpgradeSessionStorage,
                hiConnectionManager);

            // Wraps the detection callbacks so that hardware events run through the action queue
            // like the other callbacks here.
            var queuedHalDetectionCallbacks = new QueuedHalDetectionCallbacks(
                HiUpgradeSessionId,
                DetectId,
                UpgradeSessionStorage,
                detectAfterUpgradeCallbacks,
                ActionQueue,
                this.Log().CreateLogging<QueuedHalDetectionCallbacks>(),
                converters);

            // UpgradeRestore scan mode makes this detection the one that triggers the bonding-list
            // restore through the callbacks above.
            hiConnectionManager.DetectAsync(hiUpgradeSession.MediumSessionId, queuedHalDetectionCallbacks, InstrumentScanMode.UpgradeRestore);
        }

        hiUpgradeSession.HasRestoreBondingListStarted = false;
    }

    /// <summary>
    /// Runs once per restore report. Each side it carries gets its restore status stored as text in
    /// the session, its upgrade registered as ended by HAL port, and a success event raised with
    /// that status.
    /// </summary>
    private void BondingListRestored(IHiUpgradeSessionTransaction hiUpgradeSessionTransaction, Sideable<BondingListRestoreStatus?> bondingListRestoreStatus)
    {
        HiUpgradeSession hiUpgradeSession = hiUpgradeSessionTransaction.Session;
        foreach (var side in bondingListRestoreStatus.StrictSides())
        {
            InstrumentData instrument = hiUpgradeSession.Instruments.Value(side);
            instrument.IdentificationData.BondingListRestoreStatus = bondingListRestoreStatus.Value(side).ToString();

            dataProvider.RegisterUpgradeEnded(
                hiUpgradeSessionTransaction.HiUpgradeSessionId,
                hiUpgradeSession.DetectId,
                instrument.HalDetectedInstrument.Port);

            this.Log().Debug($"[{side}] instrument upgrade succeeded.");
            RaiseInstrumentUpgradeSucceeded(instrument, side, bondingListRestoreStatus.Value(side).Value);
        }
    }

    /// <summary>
    /// The base call logs the usage event before the bonding restore is tried, so the timing covers
    /// only the image write.
    /// </summary>
    protected override void CompletedAction(HiUpgradeSession hiUpgradeSession, StrictSide side)
    {
        base.CompletedAction(hiUpgradeSession, side);

        RestoreBondings(hiUpgradeSession);
    }

    /// <summary>
    /// Failures are registered by side rather than by port, unlike the ended registration in
    /// BondingListRestored.
    /// </summary>
    protected override void RegisterFailedUpdate(HiUpgradeSession hiUpgradeSession, StrictSide side)
    {
        dataProvider.RegisterUpgradeFailed(hiUpgradeSession.HiUpgradeSessionId, hiUpgradeSession.DetectId, side);
    }
}
