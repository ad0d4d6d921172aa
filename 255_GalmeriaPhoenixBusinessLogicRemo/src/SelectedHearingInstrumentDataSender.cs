/*
 * Keeps a remote assistance peer informed about the hearing instruments selected in a fitting
 * session by sending messages on the "DetectedInstruments" channel through the cloud transport.
 * SendSelectedInstrumentsDetails compares the current communication ports and programming states
 * with the values last sent, and sends only what changed before saving the new values. Those
 * values are kept per fitting session in remote assistance storage rather than in fields of this
 * shared instance. Each message body is built from the session's instrument selection and the
 * per-side connection states, then serialized with Serialization.ToXmlString. Send failures are
 * logged and swallowed, so the caller continues.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.SelectedInstrument;
using Galmeria.RemoteAssistance.CloudTransportInterface;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager
{
    using Sideable = Sideable<InstrumentConnectionState>;
    using InstrumentDetailsSideable = Sideable<HearingInstrumentProgrammingState>;
    using Composition;
    using Galmeria.Phoenix.BusinessLogic.SessionStorage;

    [Export(typeof(ISelectedHearingInstrumentDataSender), IsSingleton = true)]
    public class SelectedHearingInstrumentDataSender : ISelectedHearingInstrumentDataSender, ILoggable
    {
        /// <summary>
        /// Both dependencies are wrapped in Lazy, so storage and transport are created on first use
        /// of Value rather than when this singleton is constructed.
        /// </summary>
        readonly Lazy<IRemoteAssistanceStorage> remoteAssistanceManagerStorage;
        readonly Lazy<IRemoteAssistanceCloudTransport> remoteAssistanceCloudTransport;
        /// <summary>
        /// Set from the optional constructor argument, so it is null when no logger is supplied.
        /// </summary>
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public SelectedHearingInstrumentDataSender(Lazy<IRemoteAssistanceStorage> remoteAssistanceManagerStorage, Lazy<IRemoteAssistanceCloudTransport> remoteAssistanceCloudTransport, [Instance(IsOptional = true)] ILogging<SelectedHearingInstrumentDataSender>? logging = null)
        {
            this.remoteAssistanceManagerStorage = remoteAssistanceManagerStorage;
            this.remoteAssistanceCloudTransport = remoteAssistanceCloudTransport;
            this.Logging = logging;
        }

        /// <summary>
        /// Reads the last sent ports and programming states for fittingSessionId once, then decides
        /// which messages to send. The ports are saved only at the end, so all three port checks
        /// compare against the same snapshot and give the same answer within one call.
        /// </summary>
        public void SendSelectedInstrumentsDetails(string remoteAssistanceId, string fittingSessionId, SessionData? sessionData, Sideable connectionStates, InstrumentDetailsSideable visibleHearingInstrumentProgrammingStates)
        {
            // A side with no connection state counts as port "", so a side disappearing is a
            // change too. Example: with nothing stored yet (null) and no left instrument, "" is
            // compared with null and counts as changed; once the save stores "", the next call
            // without a left instrument sees no change.
            var leftPort = connectionStates.Left?.CommunicationPort ?? string.Empty;
            var rightPort = connectionStates.Right?.CommunicationPort ?? string.Empty;

            var lastSendPorts = this.GetLastSentPorts(fittingSessionId);
            var lastSentProgrammingStates = this.GetLastSentProgrammingStates(fittingSessionId);

            if (this.HasPortChanged(leftPort, lastSendPorts.Left) || this.HasPortChanged(rightPort, lastSendPorts.Right))
            {
                this.SendSelectedHearingInstrumentsData(remoteAssistanceId, sessionData, connectionStates);
            }

            // The status message goes out when either side's programming state differs from the
            // stored one or a port changed. The states are saved right after it is sent, so an
            // unchanged state is not resent on the next call.
            if (this.DecideToSendConnectionStatus(visibleHearingInstrumentProgrammingStates, lastSentProgrammingStates) ||
                this.HasPortChanged(leftPort, lastSendPorts.Left) || this.HasPortChanged(rightPort, lastSendPorts.Right))
            {
                this.SendSelectedInstrumentsConnectionStatuses(remoteAssistanceId, sessionData, connectionStates, visibleHearingInstrumentProgrammingStates);
                this.SaveLastSentProgrammingStates(fittingSessionId, visibleHearingInstrumentProgrammingStates);
            }

            if (this.HasPortChanged(leftPort, lastSendPorts.Left) || this.HasPortChanged(rightPort, lastSendPorts.Right))
            {
                this.SendSelectedHearingInstrumentsData(remoteAssistanceId, sessionData, connectionStates);
                // Ports are stored with "" for an absent side, the same form in which the current
                // ports are computed at the start of the method.
                this.SaveLastSentPorts(fittingSessionId, new Sideable<string?>()
                {
                    Left = leftPort,
                    Right = rightPort
                });
            }
        }

        /// <summary>
        /// Marks both sides Disconnecting whether or not they are present. A side's instrument data
        /// is attached only when both the session selection and the connection state have that
        /// side. Unlike SendSelectedInstrumentsDetails, this neither reads nor saves the last sent
        /// values.
        /// </summary>
        public void SendSelectedInstrumentsDisconnectingNotification(string remoteAssistanceId, SessionData? sessionData, Sideable connectionState)
        {
            SelectedInstrumentsConnectionStatus selectedInstrumentsConnectionStatus = new SelectedInstrumentsConnectionStatus();

            selectedInstrumentsConnectionStatus.LeftConnectionStatus = HearingInstrumentProgrammingState.Disconnecting;
            if (sessionData.InstrumentSelection?.Left != null && connectionState.HasSide(StrictSide.Left))
            {
                selectedInstrumentsConnectionStatus.LeftInstrument = CreateSelectedHearingInstrumentData(sessionData.InstrumentSelection!.Value(StrictSide.Left), connectionState.Value(StrictSide.Left), HearingInstrumentSide.Left);
            }

            selectedInstrumentsConnectionStatus.RightConnectionStatus =
                HearingInstrumentProgrammingState.Disconnecting;
            if (sessionData.InstrumentSelection?.Right != null && connectionState.HasSide(StrictSide.Right))
            {
                selectedInstrumentsConnectionStatus.RightInstrument = CreateSelectedHearingInstrumentData(sessionData.InstrumentSelection!.Value(StrictSide.Right), connectionState.Value(StrictSide.Right), HearingInstrumentSide.Right);
            }

            try
            {
                var selectedInstrumentsJson = Serialization.ToXmlString(selectedInstrumentsConnectionStatus);
                remoteAssistanceCloudTransport.Value.SendBLMessageAsync(remoteAssistanceId, "DetectedInstruments", new RemoteMessage("SelectedInstrumentsConnectionStatuses", selectedInstrumentsJson), null);
            }
            catch (Exception ex)
            {
                // Exceptions thrown while serializing or starting the send are logged at Info
                // level and not rethrown.
                this.Log().Info("Error in SendSelectedHearingInstrumentsData: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns true when either side's current programming state differs from the stored one. A
        /// side with nothing saved yet holds null in the stored Sideable.
        /// </summary>
        private bool DecideToSendConnectionStatus(InstrumentDetailsSideable programmingState, Sideable<HearingInstrumentProgrammingState?> lastSentProgrammingState)
        {
            return !(programmingState.Left == lastSentProgrammingState.Left &&
                     programmingState.Right == lastSentProgrammingState.Right);
        }

        /// <summary>
        /// Plain ordinal string comparison, so a stored null differs from "", and port names that
        /// differ only in case count as changed.
        /// </summary>
        private bool HasPortChanged(string newPort, string? lastSendPort)
        {
            return lastSendPort != newPort;
        }

        private void SendSelectedHearingInstrumentsData(string remoteAssistanceId, SessionData? sessionData, Sideable connectionState)
        {
            SelectedPair pair = new SelectedPair();
            // A side enters the pair only when both its selection entry and its connection state
            // are present; a missing side leaves that pair property null in the serialized
            // message.
            foreach (var strictSide in new[] { StrictSide.Right, StrictSide.Left })
            {
                if (sessionData.InstrumentSelection?.Value(strictSide) != null && connectionState.Value(strictSide) != null)
                {
                    var selectedInstrumentData = CreateSelectedHearingInstrumentData(sessionData.InstrumentSelection!.Value(strictSide), connectionState.Value(strictSide), (strictSide == StrictSide.Left) ? HearingInstrumentSide.Left : HearingInstrumentSide.Right);
                    if (strictSide == StrictSide.Left)
                        pair.LeftInstrument = selectedInstrumentData;
                    else
                        pair.RightInstrument = selectedInstrumentData;
                }
            }

            try
            {
                var selectedInstrumentsJson = Serialization.ToXmlString(pair);
                // The whole serialized pair is written to the debug log before it is sent.
                this.Log().Debug("SendSelectedHearingInstrumentsData: " + selectedInstrumentsJson);
                remoteAssistanceCloudTransport.Value.SendBLMessageAsync(remoteAssistanceId, "DetectedInstruments", new RemoteMessage("SelectedHearingInstrumentsPair", selectedInstrumentsJson), null);
            }
            catch (Exception ex)
            {
                this.Log().Info("Error in SendSelectedHearingInstrumentsData: " + ex.Message);
            }
        }

        /// <summary>
        /// Fills only the sides present in connectionState, taking their status from the current
        /// visible programming states. An absent side keeps the default status and gets no
        /// instrument data. A side with a connection state but no selection entry gets a status
        /// without instrument data.
        /// </summary>
        private void SendSelectedInstrumentsConnectionStatuses(string remoteAssistanceId, SessionData? sessionData, Sideable connectionState, InstrumentDetailsSideable visibleHearingInstrumentProgrammingState)
        {
            var selectedInstrumentsConnectionStatus = new SelectedInstrumentsConnectionStatus();
            if (connectionState.HasSide(StrictSide.Left))
            {
                selectedInstrumentsConnectionStatus.LeftConnectionStatus = visibleHearingInstrumentProgrammingState.Left;
                if (sessionData.InstrumentSelection?.Left != null)
                {
                    selectedInstrumentsConnectionStatus.LeftInstrument = CreateSelectedHearingInstrumentData(sessionData.InstrumentSelection!.Value(StrictSide.Left), connectionState.Value(StrictSide.Left), HearingInstrumentSide.Left);
                }
            }

            if (connectionState.HasSide(StrictSide.Right))
            {
                selectedInstrumentsConnectionStatus.RightConnectionStatus = visibleHearingInstrumentProgrammingState.Right;
                if (sessionData.InstrumentSelection?.Right != null)
                {
                    selectedInstrumentsConnectionStatus.RightInstrument = CreateSelectedHearingInstrumentData(sessionData.InstrumentSelection!.Value(StrictSide.Right), connectionState.Value(StrictSide.Right), HearingInstrumentSide.Right);
                }
            }

            try
            {
                var selectedInstrumentsJson = Serialization.ToXmlString(selectedInstrumentsConnectionStatus);
                this.Log().Debug($"SendSelectedInstrumentsConnectionStatuses: [{selectedInstrumentsConnectionStatus.LeftConnectionStatus} | {selectedInstrumentsConnectionStatus.RightConnectionStatus}]");
                remoteAssistanceCloudTransport.Value.SendBLMessageAsync(remoteAssistanceId, "DetectedInstruments", new RemoteMessage("SelectedInstrumentsConnectionStatuses", selectedInstrumentsJson), null);
            }
            catch (Exception ex)
            {
                this.Log().Info("Error in SendSelectedHearingInstrumentsData: " + ex.Message);
            }
        }

        private Sideable<HearingInstrumentProgrammingState?> GetLastSentProgrammingStates(string? fittingSessionId)
        {
            // The stored Sideable can hold null sides when nothing has been saved for this session
            // yet, and DecideToSendConnectionStatus treats those as changed.
            var session = this.remoteAssistanceManagerStorage.Value.FindRemoteAssistanceSessionForRead(fittingSessionId);
            return session.SelectedHearingInstrumentProgrammingStates;
        }

        private void SaveLastSentProgrammingStates(string fittingSessionId, InstrumentDetailsSideable programmingStates)
        {
            // The new value is assigned on transaction.Session, and Commit is called before the
            // using block disposes the transaction.
            using (var transaction = remoteAssistanceManagerStorage.Value.FindRemoteAssistanceSessionForWrite(fittingSessionId))
            {
                // Copies into a Sideable of nullable states, the type the session stores. A null
                // programmingStates stores null for both sides, so the next comparison reports a
                // change.
                transaction.Session.SelectedHearingInstrumentProgrammingStates = new Sideable<HearingInstrumentProgrammingState?>() { Left = programmingStates?.Left, Right = programmingStates?.Right };

                transaction.Commit();
            }
        }


        private Sideable<string?> GetLastSentPorts(string fittingSessionId)
        {
            var session = this.remoteAssistanceManagerStorage.Value.FindRemoteAssistanceSessionForRead(fittingSessionId);
            return session.SelectedHearingInstrumentsPorts;
        }

        private void SaveLastSentPorts(string fittingSessionId, Sideable<string?> lastSendPorts)
        {
            using (var transaction = remoteAssistanceManagerStorage.Value.FindRemoteAssistanceSessionForWrite(fittingSessionId))
            {
                transaction.Session.SelectedHearingInstrumentsPorts = lastSendPorts;

                transaction.Commit();
            }
        }

        /// <summary>
        /// Combines the selection entry (device name and serial numbers) with the connection state
        /// (port and connect conflicts) into one serialized instrument. RecoverableSettingsFound is
        /// always sent as false.
        /// </summary>
        private static SelectedHearingInstrument CreateSelectedHearingInstrumentData(InstrumentSelectionData instrumentSelectionData, InstrumentConnectionState instrumentConnectionState, HearingInstrumentSide side)
        {
            return new SelectedHearingInstrument()
            {
                Port = instrumentConnectionState.CommunicationPort,
                Name = instrumentSelectionData.GapDeviceName,
                SerialNumber = instrumentSelectionData.SerialNumber,
                Side = side,
                Fitting = GetFittingStateForInstrumentConnectionState(instrumentConnectionState),
                CompanionSerialNumber = instrumentSelectionData.CompanionSerialNumber,
                RecoverableSettingsFound = false,
            };
        }

        /// <summary>
        /// Sideload is checked before HardwareError. No conflict list gives Completed, and a list
        /// holding both Sideload and HardwareError gives New. HardwareError alone gives Incomplete,
        /// and a list with neither, including an empty one, gives Completed.
        /// </summary>
        private static FittingState GetFittingStateForInstrumentConnectionState(InstrumentConnectionState instrumentConnectionState)
        {
            if (instrumentConnectionState.ConnectConflicts == null)
                return FittingState.Completed;
            else if (instrumentConnectionState.ConnectConflicts.Contains(ConnectConflictType.Sideload))
                return FittingState.New;
            else if (instrumentConnectionState.ConnectConflicts.Contains(ConnectConflictType.HardwareError))
                return FittingState.Incomplete;
            else
                return FittingState.Completed;
        }

    }
}
