/*
 * Turns hearing-instrument connection events into usage-log events through a two-state machine.
 * Each call to LogHIStatusChange with an event first re-reads the pairing statuses from the state
 * provider and logs a paired/unpaired change if either side differs from the last reading. While
 * waiting, an event in status ConnectStarted starts a connection: the event's sides are recorded,
 * the state becomes Connecting and ConnectStarted is logged per side. While connecting, further
 * ConnectStarted events are ignored, and the first other event logs an outcome for each recorded
 * side and returns to waiting. The state, the recorded sides and the last pairing statuses are
 * instance fields kept across calls, and the class is exported as a singleton.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.HearingInstruments;
using Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging
{
    [Export(typeof(IRemoteAssistanceInstrumentsStatusLogger), IsSingleton = true)]
    public class RemoteAssistanceInstrumentsStatusLogger : IRemoteAssistanceInstrumentsStatusLogger
    {
        /// <summary>
        /// Fixed order, so ConnectStarted is logged for Left before Right when both sides are
        /// present.
        /// </summary>
        private static readonly StrictSide[] AllSides = new[] { StrictSide.Left, StrictSide.Right };
        /// <summary>
        /// Sides captured when a connection starts; the outcome is logged only for these sides,
        /// whatever sides the finishing event has.
        /// </summary>
        private readonly List<StrictSide> connectingSides = new List<StrictSide>();
        /// <summary>
        /// Both sides start as Unknown, so the first provider reading in which either side is
        /// anything other than Unknown produces a log entry.
        /// </summary>
        private Sideable<RemoteAssistanceHiConnectionStatus> currentHiConnectionStatuses;
        private State state;
        private readonly Lazy<IRemoteAssistanceUsageLogger> usageLoggingEventsFactory;
        private readonly Lazy<IRemoteAssistanceHearingInstrumentStateProvider> remoteAssistanceHearingInstrumentProvider;

        [ImportingConstructor]
        public RemoteAssistanceInstrumentsStatusLogger(
            Lazy<IRemoteAssistanceUsageLogger> usageLoggingEventsFactory,
            Lazy<IRemoteAssistanceHearingInstrumentStateProvider> remoteAssistanceHearingInstrumentProvider)
        {
            this.usageLoggingEventsFactory = usageLoggingEventsFactory;
            this.remoteAssistanceHearingInstrumentProvider = remoteAssistanceHearingInstrumentProvider;

            currentHiConnectionStatuses = new Sideable<RemoteAssistanceHiConnectionStatus>
            {
                Right = RemoteAssistanceHiConnectionStatus.Unknown,
                Left = RemoteAssistanceHiConnectionStatus.Unknown
            };

            // The object starts waiting for a connection, with no recorded sides.
            GoToWaitForConnectingStarted();
        }

        public void LogHIStatusChange(ConnectionStatusChangedEvent connectionStatusChanged)
        {
            // The pairing snapshot is checked on every connection event before the state machine
            // runs, so any pairing log comes before the connect logs for the same event.
            LogHIStatusChange();

            var connectionInfo = connectionStatusChanged.ConnectionInfo;

            // Only a waiting instance can start a connection; a ConnectStarted event while
            // Connecting falls through to the check below.
            if (IsConnectStart(connectionInfo))
            {
                GoToConnecting(connectionInfo);
                LogConnectStart(connectionInfo);
                return;
            }

            if (IsConnecting())
            {
                // Repeated ConnectStarted events during a connection change nothing, and the
                // recorded sides stay as they were at the start.
                if (connectionInfo.IsInStatus(InstrumentConnectionStatus.ConnectStarted))
                {
                    return;
                }

                // Any other status ends the connection, for example Connected on the left gives
                // Connected for the left side.
                LogConnectFinished(connectionInfo);
                GoToWaitForConnectingStarted();
            }
        }

        private bool IsConnectStart(Sideable<ConnectInfo> connectionInfo)
        {
            return this.state == State.WaitForConnectingStarted &&
                connectionInfo.IsInStatus(InstrumentConnectionStatus.ConnectStarted);
        }

        private bool IsConnecting()
        {
            return this.state == State.Connecting;
        }

        private void LogConnectFinished(Sideable<ConnectInfo> connectInfos)
        {
            foreach (var side in this.connectingSides)
            {
                // If the event info is null, or a recorded side has no info, the null value falls
                // to the default arm and that side is logged as ConnectionLost, as is any status
                // other than Connected or Disconnected.
                var status = connectInfos?.Value(side)?.ConnectionStatus switch
                {
                    InstrumentConnectionStatus.Connected => ConnectToHearingInstrumentStatus.Connected,
                    InstrumentConnectionStatus.Disconnected => ConnectToHearingInstrumentStatus.Disconnected,
                    _ => ConnectToHearingInstrumentStatus.ConnectionLost,
                };

                LogConnectStatus(side, status);
            }
        }

        private void LogConnectStart(Sideable<ConnectInfo> connectInfo)
        {
            foreach (var side in AllSides)
            {
                // Only sides for which the event reports HasSide get a ConnectStarted entry.
                if (connectInfo.HasSide(side))
                {
                    LogConnectStatus(side, ConnectToHearingInstrumentStatus.ConnectStarted);
                }
            }
        }

        private void LogConnectStatus(StrictSide side, ConnectToHearingInstrumentStatus status)
        {
            // The usage logger is resolved lazily on the first log call.
            this.usageLoggingEventsFactory.Value.LogConnectToHearingInstrumentEvent(status, side);
        }

        private void GoToWaitForConnectingStarted()
        {
            this.state = State.WaitForConnectingStarted;
            // Clearing stops the sides of a finished connection from being reported for the next
            // one.
            this.connectingSides.Clear();
        }

        private void GoToConnecting(Sideable<ConnectInfo> connectInfo)
        {
            this.state = State.Connecting;
            this.connectingSides.Clear();
            // The recorded sides are replaced by the StrictSides of the event that started the
            // connection.
            this.connectingSides.AddRange(connectInfo.StrictSides());
        }

        /// <summary>
        /// Also callable on its own; it logs only when a side's pairing status differs from the
        /// stored snapshot.
        /// </summary>
        public void LogHIStatusChange()
        {
            var firstHIsConnectionStatus = this.remoteAssistanceHearingInstrumentProvider.Value.GetActualHiStatuses();

            // With no change, nothing is logged and the stored snapshot is left as it was.
            if (!this.HaveStatusesChanged(this.currentHiConnectionStatuses, firstHIsConnectionStatus))
            {
                return;
            }

            this.currentHiConnectionStatuses = firstHIsConnectionStatus;

            var instrumentConnectionStatuses = this.GetInstrumentConnectionStatusesForLogging(firstHIsConnectionStatus);

            this.usageLoggingEventsFactory.Value.LogHisConnectionStatusChangedEvent(instrumentConnectionStatuses);
        }

        private bool HaveStatusesChanged(
            Sideable<RemoteAssistanceHiConnectionStatus> firstHIsConnectionStatus,
            Sideable<RemoteAssistanceHiConnectionStatus> secondHIsConnectionStatus)
        {
            // Only the Right and Left values are compared.
            return firstHIsConnectionStatus.Value(StrictSide.Right) != secondHIsConnectionStatus.Value(StrictSide.Right) ||
                   firstHIsConnectionStatus.Value(StrictSide.Left) != secondHIsConnectionStatus.Value(StrictSide.Left);
        }

        private Sideable<InstrumentConnectionStatusForLogging> GetInstrumentConnectionStatusesForLogging(Sideable<RemoteAssistanceHiConnectionStatus> statuses)
        {
            return new Sideable<InstrumentConnectionStatusForLogging>
            {
                Left = GetInstrumentConnectionStatusForLogging(statuses.Left),
                Right = GetInstrumentConnectionStatusForLogging(statuses.Right)
            };
        }

        private InstrumentConnectionStatusForLogging GetInstrumentConnectionStatusForLogging(RemoteAssistanceHiConnectionStatus status)
        {
            // Every status except Unpaired, including Unknown, is logged as Paired.
            return status switch
            {
                RemoteAssistanceHiConnectionStatus.Unpaired => InstrumentConnectionStatusForLogging.Unpaired,
                _ => InstrumentConnectionStatusForLogging.Paired
            };
        }

        private enum State
        {
            WaitForConnectingStarted,
            Connecting
        }
    }
}
