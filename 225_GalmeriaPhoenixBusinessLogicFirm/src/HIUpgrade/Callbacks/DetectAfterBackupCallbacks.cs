/*
 * Handles the detection run that follows a bonding list backup. It checks that each instrument
 * reported now is the same one stored in the session for its side, then starts the upgrade on the
 * confirmed sides. Each callback opens a write transaction on the session by its ID, and logs and
 * returns if the session is gone. InstrumentDetected adds each confirmed side to sidesDetected.
 * DetectError and the Completed status both go through DetectStatusChangedToCompleted, which
 * reports CouldNotDetect for the sides not confirmed and starts the upgrade for the others.
 * Complete instruments are registered with the data provider, and incomplete ones get an
 * asynchronous image write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
// using Galmeria.Phoenix.Aop;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.DeviceUpdate;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.HiUpgradeActionQueue;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
// using Galmeria.Phoenix.CoreContracts;
// using Galmeria.Phoenix.CoreContracts.Components.LoggingService;
// using Galmeria.Phoenix.Patterns;
using Syrora.MpConfig;
// using Phoenix.ApplicationService.CosmosDevicesManagerInterface.Contracts;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.Callbacks
{
    [ClassLogFilter(ExcludeAll = true)]
    internal class DetectAfterBackupCallbacks : IDetectCallbacksFacade, ILoggable
    {
        /// <summary>
        /// Format string for a callback that finds no session: {0} takes the callback name and {1}
        /// the session ID.
        /// </summary>
        private const string IgnoredCallMessage = "{0} ignored because session with ID {1} no longer exists.";

        private readonly string hiUpgradeSessionId;
        private readonly string detectId;
        /// <summary>
        /// Sides the caller asked to upgrade. On completion it is copied, and sides that were not
        /// confirmed are removed from the copy.
        /// </summary>
        private readonly IReadOnlyCollection<StrictSide> sidesToUpdate;
        private readonly IBondingListBackupManager bondingListBackupManager;
        private readonly IHiUpgradeSessionStorage upgradeSessionStorage;
        private readonly IHiFirmwareUpgradeCallbacks uiCallbacks;
        private readonly IHIConnectionManager hiConnectionManager;
        private readonly IWriteImageManager halWriteImageManager;
        private readonly IActionQueue actionQueue;
        private readonly IQueryHipcModel queryHipcModel;
        private readonly IApplicationUsageLogging usageLogging;
        private readonly IUpgradeDataProvider dataProvider;
        private readonly ILogging logging;
        private readonly IConverters converters;
        
        public ILogging Logging => this.logging;

        /// <summary>
        /// Per-instance state shared between InstrumentDetected, which fills it, and
        /// DetectStatusChangedToCompleted, which reads it. Nothing here clears it, so one instance
        /// carries the results of one detection run.
        /// </summary>
        private readonly IList<StrictSide> sidesDetected = new List<StrictSide>(2);

        public DetectAfterBackupCallbacks(string hiUpgradeSessionId, 
                                          string detectId, 
                                          IReadOnlyCollection<StrictSide> sidesToUpdate, 
                                          IBondingListBackupManager bondingListBackupManager, 
                                          IHiUpgradeSessionStorage upgradeSessionStorage, 
                                          IHiFirmwareUpgradeCallbacks uiCallbacks, 
                                          IHIConnectionManager hiConnectionManager, 
                                          IWriteImageManager halWriteImageManager, 
                                          IActionQueue actionQueue, 
                                          IQueryHipcModel queryHipcModel, 
                                          IApplicationUsageLogging usageLogging, 
                                          IUpgradeDataProvider dataProvider, 
                                          ILogging logging,
                                          IConverters converters)
        {
            this.hiUpgradeSessionId = hiUpgradeSessionId;
            this.detectId = detectId;
            this.bondingListBackupManager = bondingListBackupManager;
            this.upgradeSessionStorage = upgradeSessionStorage;
            this.sidesToUpdate = sidesToUpdate;
            this.logging = logging;
            this.converters = converters;
            this.uiCallbacks = uiCallbacks;
            this.hiConnectionManager = hiConnectionManager;
            this.halWriteImageManager = halWriteImageManager;
            this.actionQueue = actionQueue;
            this.queryHipcModel = queryHipcModel;
            this.usageLogging = usageLogging;
            this.dataProvider = dataProvider;
        }
        
        /// <summary>
        /// A detection error still runs the completion path: the session is flagged as failed and
        /// the UI gets the converted error code, but confirmed sides are still upgraded and the
        /// others get CouldNotDetect. Commit comes last, so the failure flag, the completion flag
        /// and the IsUpgradeStarted marks are saved together.
        /// </summary>
        public void DetectError(string errorId)
        {
            if (!this.upgradeSessionStorage.TryGetHiUpgradeSessionForWrite(this.hiUpgradeSessionId, out var hiUpgradeSessionTransaction))
            {
                this.Log().Error(IgnoredCallMessage, nameof (DetectError), this.hiUpgradeSessionId);
                return;
            }
            using (hiUpgradeSessionTransaction)
            {
                hiUpgradeSessionTransaction.Session.HasHalDetectionFailed = true;
                this.uiCallbacks.RaiseInstrumentDetectionStatusChanged(this.hiUpgradeSessionId, this.detectId, ErrorCodeConverter.ConvertToDetectErrorCode(errorId), null);
                this.DetectStatusChangedToCompleted(hiUpgradeSessionTransaction);
                hiUpgradeSessionTransaction.Commit();
            }
        }

        public void DetectStatusChanged(DetectState status)
        {
            switch (status)
            {
                case DetectState.Completed:
                    if (!this.upgradeSessionStorage.TryGetHiUpgradeSessionForWrite(this.hiUpgradeSessionId, out var hiUpgradeSessionTransaction))
                    {
                        this.Log().Error(IgnoredCallMessage, "DetectStatusChanged", this.hiUpgradeSessionId);
                        return;
                    }
                    // The session is taken before the using block so it can still be passed to
                    // DetectionController after the transaction has been committed and disposed.
                    HiUpgradeSession session = hiUpgradeSessionTransaction.Session;
                    using (hiUpgradeSessionTransaction)
                    {
                        this.DetectStatusChangedToCompleted(hiUpgradeSessionTransaction);
                        hiUpgradeSessionTransaction.Commit();
                    }
                    // Runs after the transaction is closed, using the session object already read.
                    DetectionController.DetectionStatusChanged(session, this.uiCallbacks, this.hiConnectionManager);
                    break;
                // An abort starts no upgrade. The failure flag is set only if the session still
                // exists, but the UI is told NotDetected either way, using the IDs stored in this
                // instance.
                case DetectState.Aborted:
                    if (this.upgradeSessionStorage.TryGetHiUpgradeSessionForWrite(this.hiUpgradeSessionId, out IHiUpgradeSessionTransaction result))
                    {
                        using (result)
                        {
                            result.Session.HasHalDetectionFailed = true;
                            result.Commit();
                        }
                    }
                    else
                    {
                        this.Log().Error(IgnoredCallMessage, "DetectStatusChanged", this.hiUpgradeSessionId);
                    }
                    this.uiCallbacks.RaiseInstrumentDetectionStatusChanged(this.hiUpgradeSessionId, this.detectId, DetectionStatus.NotDetected, null);
                    break;
                // Any value other than Completed, Aborted or Started throws. Where the default
                // label sits among the cases does not change which case matches.
                default:
                    throw new ArgumentOutOfRangeException(nameof(status), status, null);
                case DetectState.Started:
                    break;
            }
        }

        /// <summary>
        /// Confirms a reported instrument against the instrument stored for its side when the
        /// session was set up. A match is kept only in sidesDetected, which is instance state, and
        /// the session itself is not changed here. If the same side is reported twice it is added
        /// twice, but the set difference taken on completion ignores the duplicate.
        /// </summary>
        public void InstrumentDetected(InstrumentBase instrument)
        {

            if (!this.upgradeSessionStorage.TryGetHiUpgradeSessionForWrite(this.hiUpgradeSessionId, out var hiUpgradeSessionTransaction))
            {
                this.Log().Error(IgnoredCallMessage, "InstrumentDetected", this.hiUpgradeSessionId);
                return;
            }

            using (hiUpgradeSessionTransaction)
            {
                HiUpgradeSession session = hiUpgradeSessionTransaction.Session;
                StrictSide sourcePort = PortSideConverter.PortToStrictSide(instrument.Port);
                
                // A port whose side has no InstrumentData in the session is only logged. That side
                // is not confirmed.
                if (!session.Instruments.HasSide(sourcePort))
                {
                    this.Log().Error($"There is no {nameof (InstrumentData)} for the {sourcePort}.");
                }
                else if (instrument is PhoenixCompleteInstrument phoenixInstrument)
                {
                    InstrumentBase halDetectedInstrument = session.Instruments.Value(sourcePort).HalDetectedInstrument;
                    var phoenixDetectedInstrument = halDetectedInstrument as PhoenixCompleteInstrument;

                    // A complete instrument matches by serial number. If the stored instrument is
                    // not a complete one, the cast gives null, the left side becomes null, and the
                    // comparison fails for any non-null serial.
                    if (phoenixDetectedInstrument?.Serial == phoenixInstrument.Serial)
                    {
                        this.sidesDetected.Add(sourcePort);
                    }
                    else
                    {
                        this.Log().Error("HIUpgradeManagerService: failed to detect the same instrument after backup bonding list.");
                    }
                }
                else if (instrument is PhoenixIncompleteInstrument incompleteInstrument)
                {
                    InstrumentBase halDetectedInstrument = session.Instruments.Value(sourcePort).HalDetectedInstrument;
                    // An incomplete instrument matches by UpgradeId. The stored ID is nullable, so
                    // a stored instrument of another type gives null, which never equals the Guid
                    // reported now.
                    Guid? upgradeId = (halDetectedInstrument as PhoenixIncompleteInstrument)?.UpgradeId;
                    Guid correctUpgradeId = incompleteInstrument.UpgradeId;

                    if (upgradeId == correctUpgradeId)
                    {
                        this.sidesDetected.Add(sourcePort);
                    }
                    else
                    {
                        this.Log().Error("HIUpgradeManagerService: failed to detect the same incomplete instrument from hattori service.");
                    }
                }
                else
                {
                    // Throwing here leaves the using block before Commit is called.
                    throw new InvalidOperationException($"{nameof (instrument)} is of unsupported type: {instrument.GetType()}.");
                }

                hiUpgradeSessionTransaction.Commit();
            }
        }

        /// <summary>
        /// Marks every remaining side as upgrade-started first, then starts each side's work
        /// according to the stored instrument type. Complete instruments are only registered with
        /// the data provider here. Incomplete ones get their package converted to the hardware
        /// format, and an asynchronous image write is started on the session's medium session and
        /// the side's port.
        /// </summary>
        private void StartUpgrade(IHiUpgradeSessionTransaction hiUpgradeSessionTransaction, IReadOnlyCollection<StrictSide> remainingSidesToUpdate)
        {
            HiUpgradeSession session = hiUpgradeSessionTransaction.Session;
            foreach (StrictSide side in remainingSidesToUpdate)
            {
                session.Instruments.Value(side).IsUpgradeStarted = true;
            }

            // If an unsupported type appears partway through this loop, the sides before it have
            // already been started, and the exception leaves the caller's transaction without
            // Commit.
            foreach (StrictSide side in remainingSidesToUpdate)
            {
                InstrumentData instrumentData = session.Instruments.Value(side);
                switch (instrumentData.HalDetectedInstrument)
                {
                    case PhoenixCompleteInstrument _:
                        this.dataProvider.RegisterUpgradeStarted(hiUpgradeSessionTransaction.HiUpgradeSessionId, session.DetectId, side);
                        break;
                    case PhoenixIncompleteInstrument _:
                        UpdatePackage hardwarePackage = PackageConverter.ConvertBlPackageToHalPackage(instrumentData.HIUpgradePackage);
                        // A new callback object is made for each incomplete side. It gets the
                        // session ID, the detect ID and the shared services, so the write can
                        // report back through the session storage.
                        QueuedHalWriteImageCallbacks callbacks =
                            new QueuedHalWriteImageCallbacks(hiUpgradeSessionTransaction.HiUpgradeSessionId,
                                                             session.DetectId, 
                                                             this.uiCallbacks, 
                                                             this.bondingListBackupManager,
                                                             this.upgradeSessionStorage,
                                                             this.hiConnectionManager, 
                                                             this.actionQueue, 
                                                             this.queryHipcModel,
                                                             this.usageLogging, 
                                                             this.dataProvider,
                                                             this.Log().CreateLogging<QueuedHalWriteImageCallbacks>(),
                                                             this.converters);

                        this.Log().Debug("############### Starting Image write ###############");

                        this.halWriteImageManager.WriteImageAsync(session.MediumSessionId, PortSideConverter.StrictSideToPort(side), hardwarePackage, callbacks);
                        break;
                    default:
                        throw new InvalidOperationException($"{nameof (InstrumentData.HalDetectedInstrument)} is of unsupported type: {instrumentData.HalDetectedInstrument.GetType()}.");
                }
            }
        }

        /// <summary>
        /// Runs inside the caller's open transaction. It sets the completion flag and removes every
        /// session side missing from sidesDetected, raising CouldNotDetect for each one. For
        /// example, with sides X and Y both to be updated and present in the session, and only X
        /// confirmed, Y is removed and reported with its stored serial, and StartUpgrade is called
        /// with just X.
        /// </summary>
        private void DetectStatusChangedToCompleted(IHiUpgradeSessionTransaction hiUpgradeSessionTransaction)
        {
            HiUpgradeSession session = hiUpgradeSessionTransaction.Session;
            session.HasHalDetectionCompleted = true;
            var remainingSidesToUpdate = this.sidesToUpdate.ToList();

            // The loop runs over the session's sides, not over sidesToUpdate. So an unconfirmed
            // side that is not being updated still raises an error, and a side to update that is
            // not in the session is never removed.
            foreach (var side in session.Instruments.StrictSides().Except(this.sidesDetected))
            {
                remainingSidesToUpdate.Remove(side);
                // The null-conditional chain makes a missing instrument record report a null
                // serial instead of throwing.
                var serialNumber = session.Instruments.Value(side)?.DetectedInstrument?.Serial;
                this.uiCallbacks.RaiseInstrumentUpgradeError(hiUpgradeSessionTransaction.HiUpgradeSessionId, session.DetectId, side, serialNumber, UpgradeError.CouldNotDetect);
            }

            // If every side was removed, no upgrade starts. The array passed on is a snapshot of
            // the remaining list.
            if (remainingSidesToUpdate.Any())
            {
                this.StartUpgrade(hiUpgradeSessionTransaction, remainingSidesToUpdate.ToArray());
            }
        }
    }
}
