/*
 * Shared status and error handling for HAL upgrade callbacks, keyed per side by the instrument's
 * HAL port. Incoming events are queued through the base class and later run inside a write
 * transaction on the upgrade session. Status handling keeps per-side flags across Initial,
 * Started, Completed and Finalized, so a success is only declared in a valid order. Success calls
 * the virtual CompletedAction and errors call the abstract RegisterFailedUpdate, which subclasses
 * fill in. A per-side stopwatch times each upgrade for a deferred usage event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.Callbacks;

internal abstract class UpgradeCallbacksBase : QueuedHalCallbacksBase
{
    /// <summary>
    /// Receives the success, price-point and error events raised to the UI.
    /// </summary>
    protected readonly IHiFirmwareUpgradeCallbacks UICallbacks;
    private readonly IQueryHipcModel queryHipcModel;
    private readonly IApplicationUsageLogging usageLogging;
    /// <summary>
    /// Set on Initial; a Finalized status for a side without this entry is ignored.
    /// </summary>
    private readonly Dictionary<StrictSide, bool> updateHasStarted = new Dictionary<StrictSide, bool>();
    /// <summary>
    /// A side with no entry counts as failed, so that a Finalized status arriving without an
    /// earlier Completed is not counted as a success.
    /// </summary>
    private readonly Dictionary<StrictSide, bool> updateHasFailed = new Dictionary<StrictSide, bool>();
    /// <summary>
    /// Restarted on Started and stopped when the usage event is logged. A side whose Started never
    /// arrived reports 0 ms.
    /// </summary>
    private Sideable<Stopwatch> upgradeStopwatch = new Sideable<Stopwatch>()
    {
        Left = new Stopwatch(),
        Right = new Stopwatch()
    };

    protected UpgradeCallbacksBase(string hiUpgradeSessionId, string detectId,
        IHiFirmwareUpgradeCallbacks uiCallbacks,
        IHiUpgradeSessionStorage upgradeSessionStorage,
        IActionQueue actionQueue,
        IQueryHipcModel queryHipcModel,
        IApplicationUsageLogging usageLogging,
        ILogging logger)
        : base(hiUpgradeSessionId, detectId, upgradeSessionStorage, actionQueue, logger)
    {
        UICallbacks = uiCallbacks;
        this.queryHipcModel = queryHipcModel;
        this.usageLogging = usageLogging;
    }

    /// <summary>
    /// Builds the log text with the invariant culture and queues UpdateErrorAction for this medium
    /// session.
    /// </summary>
    public void UpdateError(string mediumSessionId, string port, string errorId, string infoMessage)
    {
        string message = string.Create(System.Globalization.CultureInfo.InvariantCulture,
            $"HAL callback: event-> {nameof(QueuedHalWriteImageCallbacks.UpdateError)}, " +
            $"mediumSessionId->{mediumSessionId}, " +
            $"errorId->{errorId}, " +
            $"infoMessage->{infoMessage}");

        this.EnsureMediumConnectionAndQueueAction(
            mediumSessionId,
            message,
            () => this.UpdateErrorAction(port, errorId),
            nameof(QueuedHalWriteImageCallbacks.UpdateError));
    }

    private void UpdateErrorAction(string port, string errorId)
    {
        StrictSide side;
        HiUpgradeSession hiUpgradeSession;
        // The session is updated and committed before the usage event and the failure registration
        // run, and both of these read the same session object.
        using (IHiUpgradeSessionTransaction tx = UpgradeSessionStorage.GetHiUpgradeSessionForWrite(HiUpgradeSessionId))
        {
            hiUpgradeSession = tx.Session;
            side = SideFromPort(hiUpgradeSession.Instruments, port);

            hiUpgradeSession.Instruments.Value(side).IsUpgradeCompleted = true;
            hiUpgradeSession.Instruments.Value(side).IsUpgradeStarted = false;
            hiUpgradeSession.Instruments.Value(side).IdentificationData.UpdateErrorCode = errorId;
            tx.Commit();
        }

        LogFirmwarePackageProgrammedToGodzilla(side, hiUpgradeSession);

        RegisterFailedUpdate(hiUpgradeSession, side);

        InstrumentData instrument = hiUpgradeSession.Instruments.Value(side);
        // An error id that converts to Unspecified is narrowed for rechargeable instruments.
        // Generation 5.0 or higher gives the AirWearMaster retry error, and a missing generation
        // counts as 0.0. Example: generation 4.2 gives RetryFailedRechargeableNotAirWearMaster.
        // Non-rechargeable instruments stay Unspecified.
        UpgradeError code = ErrorCodeConverter.ConvertToUpgradeErrorCode(errorId);
        if (code == UpgradeError.Unspecified)
        {
            bool isRechargeable = instrument.DetectedInstrument.IsRechargeable;
            if (isRechargeable)
            {
                code = (instrument.DetectedInstrument.Generation ?? new Version()) >= new Version(5, 0)
                    ? UpgradeError.RetryFailedRechargeableAirWearMaster
                    : UpgradeError.RetryFailedRechargeableNotAirWearMaster;
            }

            this.Log().Debug($"HAL error: {code}, rechargeable->{isRechargeable}");
        }

        // A null IdentificationData gives a null serial number rather than an exception.
        string serialNumber = instrument.IdentificationData?.SerialNumber;

        this.Log().Debug($"HAL error: {code}, raising RaiseInstrumentUpgradeError to UI.");
        UICallbacks.RaiseInstrumentUpgradeError(this.HiUpgradeSessionId, this.DetectId, side, serialNumber, code);
    }

    /// <summary>
    /// The status arrives as a name. The parse is case-sensitive, and an unknown name is logged and
    /// dropped before any transaction is opened.
    /// </summary>
    protected void StatusChangedAction(string port, string status)
    {
        if (!Enum.TryParse(status, false, out UpgradeStatus upgradeStatus))
        {
            this.Log().Error("{0} is not a member of the UpgradeStatus enumeration.", status);

            return;
        }

        using (IHiUpgradeSessionTransaction tx = UpgradeSessionStorage.GetHiUpgradeSessionForWrite(HiUpgradeSessionId))
        {
            HiUpgradeSession hiUpgradeSession = tx.Session;
            StrictSide side = SideFromPort(hiUpgradeSession.Instruments, port);
            InstrumentData instrument = hiUpgradeSession.Instruments.Value(side);

            switch (upgradeStatus)
            {
                // Remembers that this side's upgrade began, which Finalized requires.
                case UpgradeStatus.Initial:
                    updateHasStarted[side] = true;
                    break;

                // Begins timing this side's upgrade.
                case UpgradeStatus.Started:
                    upgradeStopwatch.Value(side).Restart();
                    break;

                // Only write-image callbacks treat Completed as final success. Other subclasses
                // just mark the side as not failed and wait for Finalized. Example for wireless:
                // Initial marks started, Completed clears failed, and Finalized then sets success
                // and calls CompletedAction.
                case UpgradeStatus.Completed:
                    if (this is QueuedHalWriteImageCallbacks)
                    {
                        instrument.IsUpgradeCompleted = true;
                        instrument.IsUpgradeStarted = false;
                        instrument.IsUpgradeSuccess = true;

                        CompletedAction(hiUpgradeSession, side);
                    }

                    updateHasFailed[side] = false;

                    break;

                case UpgradeStatus.Finalized:
                    // Finalized without an earlier Initial leaves the instrument unchanged.
                    if (!(updateHasStarted.TryGetValue(side, out bool hasStarted) && hasStarted))
                    {
                        break;
                    }

                    instrument.IsUpgradeCompleted = true;
                    instrument.IsUpgradeStarted = false;

                    // The side is completed but not successful unless Completed has cleared its
                    // failed flag.
                    if (!updateHasFailed.TryGetValue(side, out bool hasFailed) || hasFailed)
                    {
                        break;
                    }

                    instrument.IsUpgradeSuccess = true;
                    CompletedAction(hiUpgradeSession, side);
                    break;

                // Failed leaves the session unchanged here; the error path is UpdateErrorAction.
                case UpgradeStatus.Failed:
                    break;

                default:
                    // Throws before Commit, so nothing from this call is stored.
                    throw new ArgumentOutOfRangeException(nameof(status), status, "No implementation for this state.");
            }

            // Commit comes after CompletedAction, so session changes made by an override, such as
            // the restore flags, are saved too.
            tx.Commit();
        }
    }

    protected void RaiseInstrumentUpgradeSucceeded(InstrumentData instrument, StrictSide side, BondingListRestoreStatus bondingListRestoreStatus)
    {
        // Uses the final image version from the cloud if it is set, and otherwise the primary app
        // version, decoded into a Version for display.
        Version updatedImageVersion = StringFormatter.DecodeCloudVersionString(
            (instrument.DetectedInstrument.FinalImageVersionFromCloud ?? instrument.DetectedInstrument.PrimaryAppVersionFromCloud).ToString());

        this.Log().Debug("HAL update succeeded, raising RaiseInstrumentUpgradeSucceeded to UI.");
       UICallbacks.RaiseInstrumentUpgradeSucceeded(HiUpgradeSessionId, DetectId, side, instrument.DetectedInstrument.Serial, updatedImageVersion.ToString(), bondingListRestoreStatus);
    }

    /// <summary>
    /// The new model is looked up from the instrument's current internal model key; the old model
    /// is passed on unchanged.
    /// </summary>
    protected void RaisePricePointChangeSucceeded(InstrumentData instrument, string oldInternalInstrumentModel, StrictSide side)
    {
        this.Log().Debug("HAL update succeeded (DemoFlex instrument's price point changed), raising RaisePricePointChangeSucceeded to UI.");
        this.UICallbacks.RaisePricePointChangeSucceeded(this.HiUpgradeSessionId, this.DetectId, side, this.GetInternalInstrumentModel(instrument.IdentificationData.InternalInstrumentModel), oldInternalInstrumentModel);
    }

    /// <summary>
    /// Finds the side whose detected HAL port equals the callback's port. First throws
    /// InvalidOperationException if no instrument matches.
    /// </summary>
    private static StrictSide SideFromPort(Sideable<InstrumentData> instruments, string port)
    {
        return instruments.SidedValuesForSides(instruments)
            .First(x => x.Value.HalDetectedInstrument.Port == port).Side;
    }

    private string GetInternalInstrumentModel(int iimKey)
    {
        // Converts the key through the named HIID property into the HIPC model value.
        return queryHipcModel.ConvertHiidPropertyToHipcEntity(
            "HIID.EIMProductModelKey.InternalInstrumentModel", iimKey);
    }

    /// <summary>
    /// The base only logs the usage event, so overrides call it first to stop the timer before
    /// doing their own success work.
    /// </summary>
    protected virtual void CompletedAction(HiUpgradeSession hiUpgradeSession, StrictSide side)
    {
        LogFirmwarePackageProgrammedToGodzilla(side, hiUpgradeSession);
    }

    /// <summary>
    /// Each subclass registers failures through its own channel.
    /// </summary>
    protected abstract void RegisterFailedUpdate(HiUpgradeSession hiUpgradeSession, StrictSide side);

    /// <summary>
    /// Stops the side's timer and defers a performance event. Its details hold the success flag,
    /// demo-flex flag, side and programming medium as JSON text.
    /// </summary>
    private void LogFirmwarePackageProgrammedToGodzilla(StrictSide side, HiUpgradeSession hiUpgradeSession)
    {
        this.upgradeStopwatch.Value(side).Stop();

        long upgradeTimeInMilliseconds = this.upgradeStopwatch.Value(side).ElapsedMilliseconds;
        bool isUpgradeSuccess = hiUpgradeSession.Instruments.Value(side).IsUpgradeSuccess;
        bool isDemoFlexHi = hiUpgradeSession.Instruments.Value(side)?.DetectedInstrument?.IsDemoFlexInstrument ?? false;
        UpgradeCommunicationMedium programmingDevice = hiUpgradeSession.Medium;
        ApplicationPerformanceEvent applicationPerformanceEvent = new (ActionType.HiFirmwareUpgrade, upgradeTimeInMilliseconds)
        {
            EventDetails = $"{{ \"HiFwUpgradeSucceeded\": \"{isUpgradeSuccess}\", \"IsDemoFlexHi\": \"{isDemoFlexHi}\", \"Side\": \"{side}\", \"ProgrammingDevice\": \"{programmingDevice}\" }}"
        };
        
        this.usageLogging.DeferEvent(applicationPerformanceEvent);
    }
}
