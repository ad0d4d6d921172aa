/*
 * Handles the detection run that follows an upgrade. It records the newly detected complete
 * instruments for the sides being restored. When detection completes or fails, it notifies
 * DetectionController and runs the restoreBondingList delegate. Every session access goes through
 * GetHiUpgradeSessionForWrite with the stored session ID, and each change is committed in its own
 * transaction. The restore delegate runs inside the completion transaction, before Commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
// using Galmeria.Phoenix.Aop;
using Galmeria.Phoenix.ApplicationService.LoggingService; // ClassLogFilter
using Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
// using Galmeria.Phoenix.CoreContracts;
// using Galmeria.Phoenix.Patterns;
// using Phoenix.ApplicationService.CosmosDevicesManagerInterface.Contracts;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.Callbacks
{
    [ClassLogFilter(ExcludeAll = true)]
    internal class DetectAfterUpgradeCallbacks : IDetectCallbacksFacade 
    {

        private readonly string hiUpgradeSessionId;
        private readonly string detectId;
        /// <summary>
        /// Only these sides are recorded by InstrumentDetected, and the same collection is passed
        /// to the restore delegate.
        /// </summary>
        private readonly IReadOnlyCollection<StrictSide> sidesToRestore;
        /// <summary>
        /// The delegate receives the open transaction, so any session changes it makes are part of
        /// the Commit that follows it.
        /// </summary>
        private readonly Action<IHiUpgradeSessionTransaction, IReadOnlyCollection<StrictSide>> restoreBondingList;
        private readonly IHiUpgradeSessionStorage upgradeSessionStorage;
        private readonly IHiFirmwareUpgradeCallbacks uiCallbacks;
        protected readonly IHIConnectionManager hiConnectionManager;

        public DetectAfterUpgradeCallbacks(string hiUpgradeSessionId, 
                                           string detectId, 
                                           IReadOnlyCollection<StrictSide> sidesToRestore,
                                           Action<IHiUpgradeSessionTransaction, IReadOnlyCollection<StrictSide>> restoreBondingList, 
                                           IHiFirmwareUpgradeCallbacks uiCallbacks,
                                           IHiUpgradeSessionStorage upgradeSessionStorage,
                                           IHIConnectionManager hiConnectionManager)
        {
            this.hiUpgradeSessionId = hiUpgradeSessionId;
            this.detectId = detectId;
            this.upgradeSessionStorage = upgradeSessionStorage;
            this.restoreBondingList = restoreBondingList;
            this.sidesToRestore = sidesToRestore;

            this.uiCallbacks = uiCallbacks;
            this.hiConnectionManager = hiConnectionManager;
        }
        
        /// <summary>
        /// An error is handled like a completion after the failure flag is set and the UI gets the
        /// converted error code, so the bonding list restore still runs. The IDs reported come from
        /// the session, not from the fields.
        /// </summary>
        public void DetectError(string errorId)
        {
            using (var hiUpgradeSessionTransaction = this.upgradeSessionStorage.GetHiUpgradeSessionForWrite(this.hiUpgradeSessionId))
            {
                var session = hiUpgradeSessionTransaction.Session;
                session.HasHalDetectionFailed = true;
                this.uiCallbacks.RaiseInstrumentDetectionStatusChanged(hiUpgradeSessionTransaction.HiUpgradeSessionId, session.DetectId, ErrorCodeConverter.ConvertToDetectErrorCode(errorId), null);

                this.DetectStatusChangedToCompleted(hiUpgradeSessionTransaction);
                hiUpgradeSessionTransaction.Commit();
            }
        }

        /// <summary>
        /// Completed runs the completion path and commits. Aborted sets only the failure flag,
        /// commits, and then reports NotDetected, so no restore runs on abort. Started does
        /// nothing, and any other value throws.
        /// </summary>
        public void DetectStatusChanged(DetectState status)
        {
            switch (status)
            {
                case DetectState.Completed:
                    using (var hiUpgradeSessionTransaction = this.upgradeSessionStorage.GetHiUpgradeSessionForWrite(this.hiUpgradeSessionId))
                    {
                        this.DetectStatusChangedToCompleted(hiUpgradeSessionTransaction);
                        hiUpgradeSessionTransaction.Commit();
                    }
                    break;
                case DetectState.Aborted:
                    using (var hiUpgradeSessionTransaction = this.upgradeSessionStorage.GetHiUpgradeSessionForWrite(this.hiUpgradeSessionId))
                    {
                        hiUpgradeSessionTransaction.Session.HasHalDetectionFailed = true;
                        hiUpgradeSessionTransaction.Commit();
                    }
                    this.uiCallbacks.RaiseInstrumentDetectionStatusChanged(this.hiUpgradeSessionId, this.detectId, DetectionStatus.NotDetected, null);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(status), status, null);
                case DetectState.Started:
                    return;
            }
        }

        /// <summary>
        /// Reports for sides outside sidesToRestore, and instruments that are not complete ones,
        /// return before any transaction is opened. A matching report replaces whatever
        /// InstrumentsAfterUpgrade held for that side.
        /// </summary>
        public void InstrumentDetected(InstrumentBase instrument)
        {
            StrictSide sourcePort = PortSideConverter.PortToStrictSide(instrument.Port);
            if (!this.sidesToRestore.Contains(sourcePort))
                return;
            if (!(instrument is PhoenixCompleteInstrument phoenixInstrument))
                return;
            using (var hiUpgradeSessionTransaction = this.upgradeSessionStorage.GetHiUpgradeSessionForWrite(this.hiUpgradeSessionId))
            {
                hiUpgradeSessionTransaction.Session.InstrumentsAfterUpgrade.Assign(sourcePort, phoenixInstrument);
                hiUpgradeSessionTransaction.Commit();
            }

        }

        /// <summary>
        /// Sets the completion flag, notifies DetectionController with the session, and then runs
        /// the restore for sidesToRestore, all within the caller's uncommitted transaction.
        /// </summary>
        private void DetectStatusChangedToCompleted(IHiUpgradeSessionTransaction hiUpgradeSessionTransaction)
        {
            HiUpgradeSession session = hiUpgradeSessionTransaction.Session;
            session.HasHalDetectionCompleted = true;
            DetectionController.DetectionStatusChanged(session, this.uiCallbacks, this.hiConnectionManager);
            this.restoreBondingList(hiUpgradeSessionTransaction, this.sidesToRestore);
        }
    }
}
