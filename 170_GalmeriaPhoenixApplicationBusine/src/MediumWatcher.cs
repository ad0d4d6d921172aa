/*
 * Discovers communication mediums for one private fitting session: a start request schedules a
 * delayed quick scan, and when the scan's completion event arrives on the main thread it may
 * switch on continuous monitoring. StartMonitoring, StopMonitoring and the completion handler
 * share five flags guarded by one lock, but the scan request itself is sent from a task
 * continuation outside that lock. Initialize must run first, because it opens the session,
 * subscribes to the completion event and registers the three commands that call back into this
 * instance.
 */
using System;
using System.Threading.Tasks;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(IMediumWatcher), IsSingleton = true)]
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class MediumWatcher : IPhoenixModule, IMediumWatcher
    {
        [ImportingConstructor]
        public MediumWatcher(
            ICommunicationMediumDetectionManager communicationMediumDetectionManager,
            ISessionManager sessionManager,
            ICommandCatalog commandCatalog,
            IEventAggregator eventAggregator)
        {
            this.communicationMediumDetectionManager = communicationMediumDetectionManager;
            this.sessionManager = sessionManager;
            this.commandCatalog = commandCatalog;
            this.eventAggregator = eventAggregator;

            this.MonitoringStarted = false;
            this.QuickScanStarted = false;

            // The GUID suffix makes this id unique to the instance; every session and detection
            // call below uses it.
            this.FittingSessionId = "MonitoringAvailableMediums_" + Guid.NewGuid();
        }

        public void Initialize()
        {
            this.sessionManager.OpenSession(FittingSessionId);
            // The handler takes the same lock, so completions are serialized with start and stop;
            // it does not check which session the event belongs to.
            this.eventAggregator.Subscribe<RequestAvailableMediumsCompletedEvent>(this.OnRequestAvailableMediumsCompleted, EventThread.MainThread);
            this.commandCatalog.RegisterCommand(new StartInitialMonitoringAvailableMediumsCommand(this));
            this.commandCatalog.RegisterCommand(new StartMonitoringAvailableMediumsCommand(this));
            this.commandCatalog.RegisterCommand(new StopMonitoringAvailableMediumsCommand(this));
        }

        public void StartMonitoring(bool checkUpgrade, bool continueMonitoring)
        {
            lock (locker)
            {
                // Stored before the early return, so the most recent caller decides whether a
                // pending scan completion goes on to start monitoring.
                this.ContinueMonitoring = continueMonitoring;

                // Already started monitoring available mediums?
                if (this.IsStarted())
                {
                    return;
                }

                // StopMonitoring closed the session, so it is reopened before new requests use the
                // same id.
                if (SessionClosed)
                {
                    this.sessionManager.OpenSession(this.FittingSessionId);
                    SessionClosed = false;
                }

                // Mark for started
                this.QuickScanStarted = true;

                // Short delay to give the system some time to detect new mediums 
                // based on the shared SOC. Load of the detect operation varies on the
                // System. 4 cores should handle this fine to get the appriopriate delay.
                var delay = Environment.ProcessorCount < 4 ? 2000 : 500;
                // Skip request method if an operation is currently running.
                if (!QuickScanIsRunning)
                {
                    // Example: on a 2-core machine the request goes out after 2000 ms, on 8 cores
                    // after 500 ms. The continuation runs after the lock is released, and it still
                    // sends the request if StopMonitoring runs during the delay.
                    Task
                        .Delay(delay)
                        .ContinueWith(task =>
                        {
                            this.communicationMediumDetectionManager.RequestAvailableMediums(this.FittingSessionId, checkUpgrade);
                        });
                }

                // Set even when the request was skipped, so repeated starts while a scan is
                // pending add no new request; only the completion handler clears it.
                QuickScanIsRunning = true;
            }
        }

        public bool IsStarted()
        {
            lock (locker)
            {
                // A scan that is still pending counts as not started. The lock is re-entrant, so
                // StartMonitoring and StopMonitoring can call this while already holding it.
                return MonitoringStarted && QuickScanStarted;
            }
        }

        public void StopMonitoring()
        {
            lock (locker)
            {
                // During a quick scan, before monitoring has started, this clears the request so
                // the pending completion does not start monitoring.
                if (!IsStarted())
                {
                    ContinueMonitoring = false;
                    QuickScanStarted = false;
                    return;
                }

                this.communicationMediumDetectionManager.StopMonitoringAvailableMediums(this.FittingSessionId);
                this.sessionManager.CloseSession(this.FittingSessionId);
                SessionClosed = true;

                QuickScanStarted = false;
                MonitoringStarted = false;
            }
        }

        private void OnRequestAvailableMediumsCompleted(RequestAvailableMediumsCompletedEvent obj)
        {
            lock (locker)
            {
                // Cleared first, so a later StartMonitoring can request a new scan even when this
                // completion does not start monitoring.
                QuickScanIsRunning = false;

                // Already started monitoring available mediums?
                // Only request medium monitoring after an potentially asynchronous medium scan if requested.
                if (MonitoringStarted || !ContinueMonitoring)
                {
                    return;
                }

                this.communicationMediumDetectionManager.StartMonitoringAvailableMediums(this.FittingSessionId);
                this.MonitoringStarted = true;
            }

            return;
        }

        private readonly ICommunicationMediumDetectionManager communicationMediumDetectionManager;
        private readonly ISessionManager sessionManager;
        private readonly ICommandCatalog commandCatalog;
        private readonly IEventAggregator eventAggregator;
        private readonly string FittingSessionId;

        /// <summary>
        /// After construction these flags are read and written only inside lock(locker).
        /// </summary>
        private bool MonitoringStarted;
        private bool QuickScanStarted;
        private bool QuickScanIsRunning;
        private bool ContinueMonitoring;
        private bool SessionClosed;
        private readonly object locker = new object();
    }
}
