/*
 * Disconnects instruments and releases the communication medium of a MediumConnectionSession
 * through a lazily resolved connection manager. DisconnectInstruments handles the selected sides
 * in parallel. For each side that counts as connected, it unsubscribes from battery and smart
 * speaker UTL events, then disconnects and closes the port. Afterwards it resets that side's state
 * and prunes the session's detected instruments. ReleaseMedium can remove connection callbacks
 * first, then closes the medium session. Both ReleaseMedium overloads and IsAnyInstrumentConnected
 * treat a missing session or missing state as "nothing to do".
 */
#nullable enable
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.HIConnection;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine
{
    [Export(typeof(IConnectEngine), IsSingleton = true)]
    public class ConnectEngineImplementation : IConnectEngine, ILoggable
    {
        /// <summary>
        /// Lazy, so the connection manager is only resolved on first use.
        /// </summary>
        private readonly Lazy<IHIConnectionManager> hiConnectionManager;
        private readonly IBatteryUtlServiceFacade batteryUtlServiceFacade;
        private readonly ISmartSpeakerModuleUTLService smartSpeakerModuleUTLService;

        [ImportingConstructor]
        public ConnectEngineImplementation([Instance("ServiceWrapper")] Lazy<IHIConnectionManager> hiConnectionManager,
            IBatteryUtlServiceFacade batteryUtlServiceFacade,
            ISmartSpeakerModuleUTLService smartSpeakerModuleUTLService,
            [Instance(IsOptional = true)] ILogging<ConnectEngineImplementation>? logging = null)
        {
            Logging = logging;
            this.hiConnectionManager = hiConnectionManager;
            this.batteryUtlServiceFacade = batteryUtlServiceFacade;
            this.smartSpeakerModuleUTLService = smartSpeakerModuleUTLService;
        }

        public ILogging? Logging { get; private set; }

        /// <summary>
        /// Returns true only if at least one side was actually disconnected. Example: with Left
        /// connected on port P1 and Right already disconnected, EnsureDisconnect yields ["P1"].
        /// Detected instruments on P1 are then dropped, and the method returns true.
        /// </summary>
        public async Task<bool> DisconnectInstruments(MediumConnectionSession mediumConnectionSession, StrictSide[] sides,
            DisconnectOption disconnectOption)
        {
            // The result holds communication port names, not sides, which is why it is matched
            // against each instrument's Port below.
            var disconnectedSides = await
                    EnsureDisconnect(mediumConnectionSession, sides, disconnectOption)
                        .ConfigureAwait(false);

            mediumConnectionSession.AutoConnectRecommended = false;
            mediumConnectionSession.DetectedInstruments = mediumConnectionSession.DetectedInstruments
                .Where(s => !disconnectedSides.Contains(s.Port))
                .ToArray();
            // The session is marked Disconnected and auto connect is turned off even when no side
            // was disconnected.
            mediumConnectionSession.DetectionStatus = InstrumentDetectionStatus.Disconnected;

            return disconnectedSides.Any();
        }

        public Task ReleaseMedium(MediumConnectionSession mediumConnectionSession,
            IHIConnectionCallbacks connectionCallbacks)
        {
            // A null session or one with no connection string returns a completed task, and the
            // callbacks are not unsubscribed.
            if (mediumConnectionSession?.MediumConnectionString == null)
            {
                this.Log().Debug("There is no medium connection, so disconnecting makes no sense.");
                return Task.CompletedTask;
            }

            // The callbacks are removed before the session is closed.
            this.hiConnectionManager.Value.Unsubscribe(mediumConnectionSession.MediumConnectionId, connectionCallbacks);

            return this.ReleaseMedium(mediumConnectionSession);
        }

        public Task ReleaseMedium(MediumConnectionSession mediumConnectionSession)
        {
            if (mediumConnectionSession?.MediumConnectionString == null)
            {
                this.Log().Debug("There is no medium connection, so disconnecting makes no sense.");
                return Task.CompletedTask;
            }

            // The continuation logs only on success and returns the original task. Unwrap makes
            // the returned task mirror that task, so faults and cancellation still reach the
            // caller.
            return this.hiConnectionManager.Value
                .CloseSessionAsync(mediumConnectionSession.MediumConnectionId).ContinueWith(t =>
                    {
                        if (t.Status == TaskStatus.RanToCompletion)
                        {
                            this.Log().Debug("Communication medium closed.");
                        }

                        return t;
                    }).Unwrap();
        }

        public bool IsAnyInstrumentConnected(MediumConnectionSession mediumConnectionSession)
        {
            // A null session or null connection state gives false.
            var connectionState = mediumConnectionSession?.ConnectionState;
            if (connectionState == null)
            {
                this.Log().Debug("Medium connection state is null - no instruments connected.");
                return false;
            }

            // True as soon as one side has a port and a status that HalConnectionWasEstablished
            // accepts.
            return connectionState.AsEnumerable().Any(HalConnectionWasEstablished);
        }

        private async Task<IEnumerable<string>> EnsureDisconnect(MediumConnectionSession mediumConnectionSession,
            StrictSide[] sides, DisconnectOption disconnectOption = DisconnectOption.Soft)
        {
            // A ConcurrentQueue, because each side is handled on its own thread pool task and they
            // enqueue concurrently.
            var sidesDisconnected = new ConcurrentQueue<string>();
            var connectionState = mediumConnectionSession.ConnectionState;
            var mediumConnectionId = mediumConnectionSession.MediumConnectionId;

            // WhenAll waits for every side. An exception other than OperationCanceledException in
            // any side faults this await, so no port list is returned.
            await Task.WhenAll(sides.Select(side => Task.Run(async () =>
            {
                // Sides without an established connection are skipped and do not appear in the
                // result.
                if (HalConnectionWasEstablished(connectionState.Value(side)))
                {
                    var sideInfo = connectionState.Value(side);
                    var port = sideInfo.CommunicationPort;
                    // The order is unsubscribe from UTL events, disconnect, then close the port.
                    try
                    {
                        await UnsubscribeFromUtlEventsAsync(mediumConnectionSession, side).ConfigureAwait(false);
                        await hiConnectionManager.Value.DisconnectAsync(mediumConnectionId, port, disconnectOption).ConfigureAwait(false);
                        await hiConnectionManager.Value.CloseAsync(mediumConnectionId, port).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException opCancelEx)
                    {
                        // A cancellation is only logged, and the side is still reset and reported
                        // as disconnected below.
                        this.Log().Error($"{nameof(EnsureDisconnect)} failed on port: {port} for medium session: {mediumConnectionId}", opCancelEx);
                    }

                    // The port was captured before it is cleared here, so it can still be queued
                    // as disconnected.
                    sideInfo.ConnectionStatus = InstrumentConnectionStatus.Disconnected;
                    sideInfo.PersistenceStatus = InstrumentPersistenceStatus.NotPersisted;
                    sideInfo.CommunicationPort = null;
                    sidesDisconnected.Enqueue(port);
                }
            }))).ConfigureAwait(false);

            return sidesDisconnected;
        }

        private async Task UnsubscribeFromUtlEventsAsync(MediumConnectionSession mediumConnectionSession, StrictSide side)
        {
            // The battery facade takes an array of sides, so the single side is wrapped in a
            // collection expression.
            await batteryUtlServiceFacade.UnsubscribeFromBatteryChangedStateEventAsync(mediumConnectionSession, [side]).ConfigureAwait(false);
            await smartSpeakerModuleUTLService.UnsubscribeFromEvent(mediumConnectionSession, side).ConfigureAwait(false);
        }

        private static bool HalConnectionWasEstablished(InstrumentConnectionState sideInfo)
        {
            // A null state or an empty port always means not connected, whatever the status.
            if (string.IsNullOrEmpty(sideInfo?.CommunicationPort))
                return false;

            // Connected and Failed count as established, since the port is still held.
            // Disconnected, Lost_Not_Connecting and Attempting_To_Restore_Connection do not, and
            // any other status counts as established.
            return sideInfo.ConnectionStatus switch
            {
                InstrumentConnectionStatus.Connected => true,
                InstrumentConnectionStatus.Failed => true,
                InstrumentConnectionStatus.Disconnected => false,
                InstrumentConnectionStatus.Lost_Not_Connecting => false,
                InstrumentConnectionStatus.Attempting_To_Restore_Connection => false,
                _ => true
            };
        }
    }
}
