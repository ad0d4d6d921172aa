/*
 * Writes the serial number of each requested side into the session's last-connected serial numbers
 * once that side's connection reports its background operations as completed. Subscribe stores a
 * port-to-side map in the session's temporary data and registers this object as callback for the
 * medium connection. Each completion is mapped back to its session and queued on the action queue;
 * the queued handler removes the port from the map inside a write transaction, updates that side,
 * and unsubscribes and drops the map once no ports remain. Progress lives in session data, not in
 * fields.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    using System;
    using System.Collections.Generic;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.ActionQueue;
    using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
    using Galmeria.Phoenix.BusinessLogic.HIConnection;
    using Galmeria.Phoenix.BusinessLogic.SessionStorage;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(ILastSerialNumbersUpdater), IsSingleton = true)]
    internal class LastSerialNumbersUpdater : IHIConnectionCallbacks, ILastSerialNumbersUpdater, ILoggable
    {
        public ILogging Logging { get; private set; }

        private readonly IHIConnectionManager hiConnectionManager;
        private readonly IMediumConnectionStorage mediumConnectionStorage;
        private readonly ISessionStorage sessionStorage;
        private readonly IActionQueue actionQueue;

        [ImportingConstructor]
        public LastSerialNumbersUpdater(
            [Instance("ServiceWrapper")] IHIConnectionManager hiConnectionManager,
            IMediumConnectionStorage mediumConnectionStorage,
            ISessionStorage sessionStorage,
            IActionQueue actionQueue,
            [Instance(IsOptional = true)] ILogging<LastSerialNumbersUpdater> logging = null)
        {
            this.hiConnectionManager = hiConnectionManager;
            this.sessionStorage = sessionStorage;
            this.mediumConnectionStorage = mediumConnectionStorage;
            this.actionQueue = actionQueue;
            Logging = logging;
        }

        /// <summary>
        /// The map is stored before subscribing so that a notification arriving right after
        /// subscription already finds its port.
        /// </summary>
        public void Subscribe(SessionData sessionData, MediumConnectionSession mediumConnectionSession, IEnumerable<StrictSide> sidesToUpdate)
        {
            InitializeTempData(sessionData, mediumConnectionSession, sidesToUpdate);
            hiConnectionManager.Subscribe(mediumConnectionSession.MediumConnectionId, this);
        }

        public void ConnectionStateChanged(string sessionId, string port, ConnectionState connectionState)
        { }

        /// <summary>
        /// Any communication error, recoverable or not, ends the subscription for the reported id;
        /// the port map in temporary data is left as is.
        /// </summary>
        public void CommunicationError(string sessionId, string port, string errorId, string infoMessage, bool recoverable, AdditionalErrorInformation additionalErrorInformation)
        {
            hiConnectionManager.Unsubscribe(sessionId, this);
        }

        public void CommunicationStatesChanged(string mediumConnectionId, string port, CommunicationStates communicationStates)
        {
            // States that carry the BackgroundOperationsCompleted flag alongside other flags still
            // count.
            if (!communicationStates.HasFlag(CommunicationStates.BackgroundOperationsCompleted))
            {
                return;
            }

            if (!mediumConnectionStorage.TryFindSessionIdForMediumConnectionId(mediumConnectionId, out string fittingSessionId))
            {
                Logging.Error($"{nameof(CommunicationStatesChanged)}: Couldn't find fitting session id for medium connection session {mediumConnectionId}.");
                return;
            }

            // The work is deferred to the action queue under the session id instead of touching
            // session data inside this callback.
            actionQueue.QueueAction(
                fittingSessionId,
                () => HandleBackgroundOperationCompleted(fittingSessionId, port),
                nameof(CommunicationStatesChanged));
        }

        public void ProgramChanged(string sessionId, string port, string program)
        { }

        public void BleConnectionStateChanged(string sessionId, string port, BleConnectionState bleConnectionState)
        { }

        public void BleBondingStateChanged(string sessionId, string port, BondingState bondingState)
        { }

        private void HandleBackgroundOperationCompleted(string fittingSessionId, string port)
        {
            if (!sessionStorage.TryGetSessionForWrite(fittingSessionId, out var sessionDataTransaction))
            {
                Logging.Error($"{nameof(HandleBackgroundOperationCompleted)}: Couldn't find fitting session {fittingSessionId}.");
                return;
            }

            // Early returns inside this block leave it without calling Commit.
            using (sessionDataTransaction)
            {
                if (!mediumConnectionStorage.TryFindMediumConnectionId(fittingSessionId, out var mediumConnectionId))
                {
                    Logging.Warn($"{nameof(HandleBackgroundOperationCompleted)}: Couldn't find medium connection id for fitting session {fittingSessionId}.");
                    return;
                }

                // This is the dictionary held in the session's temporary data, not a copy, so the
                // Remove below changes the stored map; when no map exists a fresh empty one comes
                // back and the lookup fails.
                var sidesToUpdate = GetSidesToUpdate(sessionDataTransaction.Session);

                if (!sidesToUpdate.TryGetValue(port, out var side))
                {
                    Logging.Error($"{nameof(HandleBackgroundOperationCompleted)}: Side to update not found for port {port}.");
                    return;
                }

                sidesToUpdate.Remove(port);

                // Example: sides Left and Right on ports A and B give {A: Left, B: Right};
                // completion on A leaves one entry and keeps listening, while completion on B
                // empties the map, unsubscribes and removes the temporary data. The side is still
                // updated after unsubscribing.
                if (sidesToUpdate.Count < 1)
                {
                    hiConnectionManager.Unsubscribe(mediumConnectionId, this);
                    sessionDataTransaction.Session.TemporaryData.RemoveBinauralValue(nameof(LastSerialNumbersUpdaterData));
                }

                UpdateLastConnectedSerialNumbers(sessionDataTransaction.Session, side);

                sessionDataTransaction.Commit();
            }
        }

        private void UpdateLastConnectedSerialNumbers(SessionData sessionData, StrictSide side)
        {
            // Missing containers are created first so the assignment below always has a target.
            if (sessionData.ClientData.TechnicalData == null)
            {
                sessionData.ClientData.TechnicalData = new TechnicalData();
            }

            if (sessionData.ClientData.TechnicalData.LastConnectedSerialNumbers == null)
            {
                sessionData.ClientData.TechnicalData.LastConnectedSerialNumbers = new Sideable<string>();
            }

            // The side gets the serial number of the instrument selected for it, or null when that
            // side has no selection.
            sessionData.ClientData.TechnicalData.LastConnectedSerialNumbers.Assign(side, sessionData.InstrumentSelection?.Value(side)?.SerialNumber);
        }

        private void InitializeTempData(SessionData sessionData, MediumConnectionSession connectionSession, IEnumerable<StrictSide> sidesToUpdate)
        {
            var initialData = new LastSerialNumbersUpdaterData
            {
                SidesToUpdate = new Dictionary<string, StrictSide>()
            };

            // Sides without a connection state or port are skipped and so are never updated; two
            // sides sharing a port make Dictionary.Add throw ArgumentException.
            foreach (var side in sidesToUpdate)
            {
                var port = connectionSession.ConnectionState.Value(side)?.CommunicationPort;
                if (port != null)
                {
                    initialData.SidesToUpdate.Add(port, side);
                }
            }

            if (sessionData.TemporaryData == null)
            {
                sessionData.TemporaryData = new GenericSystemData();
            }

            sessionData.TemporaryData.SetBinauralValue(initialData, nameof(LastSerialNumbersUpdaterData));
        }

        /// <summary>
        /// Both fallbacks return an unattached empty dictionary, so the caller can always call
        /// TryGetValue without a null check.
        /// </summary>
        private Dictionary<string, StrictSide> GetSidesToUpdate(SessionData sessionData)
        {
            if (sessionData.TemporaryData == null)
            {
                return new Dictionary<string, StrictSide>();
            }

            var tempData = sessionData.TemporaryData.GetBinauralValue(nameof(LastSerialNumbersUpdaterData)) as LastSerialNumbersUpdaterData;
            if (tempData == null)
            {
                return new Dictionary<string, StrictSide>();
            }

            return tempData.SidesToUpdate;
        }
    }
}
