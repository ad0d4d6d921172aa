/*
 * Wraps IConnectEngine and raises IDetectConnectEngineCallbacks events around its operations. The
 * disconnect overloads map their flags to a DisconnectOption and all go through
 * DisconnectInstrumentsCore. That method raises ConnectionStatusChanged only when the engine
 * reports a side was disconnected. ReleaseMedium forwards unchanged.
 * RaiseConnectionStatusChangedToDisconnectedIfNeeded reports a disconnected state without touching
 * any real session. Both dependencies are lazy and resolved on first use.
 */
#nullable enable
using System;
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.HIConnection;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine
{
    [Export(typeof(IConnectEngineWrapper), IsSingleton = true)]
    public class ConnectEngineWrapperImplementation : IConnectEngineWrapper, ILoggable
    {
        private readonly Lazy<IConnectEngine> connectEngine;
        private readonly Lazy<IDetectConnectEngineCallbacks> connectCallbacks;

        [ImportingConstructor]
        public ConnectEngineWrapperImplementation(Lazy<IConnectEngine> connectEngine,
            Lazy<IDetectConnectEngineCallbacks> connectCallbacks, [Instance(IsOptional = true)] ILogging<ConnectEngineWrapperImplementation>? logging = null)
        {
            Logging = logging;
            this.connectEngine = connectEngine;
            this.connectCallbacks = connectCallbacks;
        }

        public ILogging? Logging { get; private set; }

        /// <summary>
        /// Call this before disconnecting. A disconnect sets each side to Disconnected with no
        /// port, after which IsAnyInstrumentConnected returns false and no event is raised.
        /// </summary>
        public void RaiseDisconnectingStartedIfNeeded(MediumConnectionSession mediumConnectionSession)
        {
            var isAnyInstrumentConnected = connectEngine.Value.IsAnyInstrumentConnected(mediumConnectionSession);
            if (isAnyInstrumentConnected)
                connectCallbacks.Value.RaiseDisconnectingStarted(mediumConnectionSession);
        }

        public Task DisconnectInstruments(MediumConnectionSession mediumConnectionSession,
            bool batteryProtectionMode = false)
        {
            // Battery protection mode selects BatteryProtection; otherwise the default is a soft
            // disconnect.
            var disconnectOption = batteryProtectionMode ? DisconnectOption.BatteryProtection : DisconnectOption.Soft;
            // Every strict side of the session's connection state is passed on; the engine skips
            // those that are not connected.
            var sides = mediumConnectionSession.ConnectionState.StrictSides().ToArray();
            return DisconnectInstrumentsCore(mediumConnectionSession, sides, disconnectOption);
        }

        public Task DisconnectInstruments(MediumConnectionSession mediumConnectionSession,StrictSide[] sides,
            bool batteryProtectionMode = false)
        {
            var disconnectOption = batteryProtectionMode ? DisconnectOption.BatteryProtection : DisconnectOption.Soft;

            return DisconnectInstrumentsCore(mediumConnectionSession, sides, disconnectOption);
        }

        public Task DisconnectInstrumentsKillCommunication(MediumConnectionSession mediumConnectionSession, StrictSide[] sides)
        {
            // Always uses KillCommunication, regardless of battery protection.
            return DisconnectInstrumentsCore(mediumConnectionSession, sides, DisconnectOption.KillCommunication);
        }

        private async Task DisconnectInstrumentsCore(MediumConnectionSession mediumConnectionSession, StrictSide[] sides,
            DisconnectOption disconnectOption)
        {
            var mediumConnectionStateChanged = await connectEngine.Value
                .DisconnectInstruments(mediumConnectionSession, sides, disconnectOption).ConfigureAwait(false);
            // When no side was disconnected, no event is raised, even though the engine has still
            // marked the session Disconnected.
            if (mediumConnectionStateChanged)
                this.connectCallbacks.Value.RaiseConnectionStatusChanged(mediumConnectionSession);
        }

        public Task ReleaseMedium(MediumConnectionSession mediumConnectionSession)
        {
            return connectEngine.Value.ReleaseMedium(mediumConnectionSession);
        }
        /// <summary>
        /// Forwards to the engine, which unsubscribes the callbacks and then closes the medium
        /// session.
        /// </summary>
        public Task ReleaseMedium(MediumConnectionSession mediumConnectionSession,
            IHIConnectionCallbacks connectionCallbacks)
        {         
            return connectEngine.Value.ReleaseMedium(mediumConnectionSession, connectionCallbacks);
        }

        public void RaiseConnectionStatusChangedToDisconnectedIfNeeded(SessionData sessionData)
        {
            // A null session or an empty instrument selection raises nothing.
            if (sessionData?.InstrumentSelection == null)
            {
                this.Log().Debug("No instruments selection. Raising ConnectionStatusChanged makes no sense.");
                return;
            }

            // A new session is built only to carry the event. It has the fitting session id, empty
            // backups for both sides and no detected instruments, and no connection id or
            // connection string.
            var disconnectedMediumSessionData = new MediumConnectionSession()
            {
                FittingSessionId = sessionData.SessionId,
                DeviceDataToRevertTo = new Sideable<DeviceDataBackup>()
                {
                    Left = new DeviceDataBackup(),
                    Right = new DeviceDataBackup()
                },
                DetectedInstruments = Array.Empty<InstrumentBase>()
            };
            // Each selected side gets a Disconnected, NotPersisted state with no conflicts. Sides
            // outside the selection get no entry from this loop.
            foreach (var side in sessionData.InstrumentSelection.StrictSides())
            {
                disconnectedMediumSessionData.ConnectionState.Assign(side,
                    new InstrumentConnectionState()
                    {
                        ConnectConflicts = Array.Empty<ConnectConflictType>(),
                        ConnectionStatus = InstrumentConnectionStatus.Disconnected,
                        PersistenceStatus = InstrumentPersistenceStatus.NotPersisted
                    });
            }

            connectCallbacks.Value.RaiseConnectionStatusChanged(disconnectedMediumSessionData);
        }
    }
}
