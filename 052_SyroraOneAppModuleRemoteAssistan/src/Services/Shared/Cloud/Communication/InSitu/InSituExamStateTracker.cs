/*
 * Tracks whether an in-situ audiometry exam is running on the selected hearing instruments by
 * joining hearing-instrument connection events with selected-instrument events from the cloud. For
 * each joined pair, newly selected ports are first registered as Ready, then the connection event
 * moves that port's state, and finally all port states are reduced to one exam state. The pipeline
 * is connected in the constructor and replays its latest distinct state to each new subscriber,
 * while InSituState is updated on every computed value, repeats included. The per-port dictionary
 * is state shared by the pipeline and CleanAfterVisit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection.Events;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.SelectedHearingInstruments;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.InSitu;

internal class InSituExamStateTracker : IInSituExamStateTracker
{
    /// <summary>
    /// Compared case-insensitively against the program names reported in program-changed events.
    /// </summary>
    private const string InSituProgramName = "InSituAudiometry";
    private readonly IConnectionMonitor _connectionMonitor;
    private readonly ICloudCommunicationTracker<SelectedHearingInstrumentsEventData> _cloudCommunicationTracker;

    /// <summary>
    /// Shared by all subscribers through Replay(1), so the connection events are evaluated once,
    /// not once per subscriber.
    /// </summary>
    private IConnectableObservable<InSituExamState> _internalStateObservable;
    private IDisposable _internalStateDisposable;
    /// <summary>
    /// Keyed by instrument port; entries are added by selection events and removed only when
    /// CleanAfterVisit replaces the whole dictionary.
    /// </summary>
    private Dictionary<string, InSituHiState> _selectedInstruments = new Dictionary<string, InSituHiState>();

    public InSituExamStateTracker(
        IConnectionMonitor connectionMonitor,
        ICloudCommunicationTracker<SelectedHearingInstrumentsEventData> cloudCommunicationTracker)
    {
        _connectionMonitor = connectionMonitor;
        _cloudCommunicationTracker = cloudCommunicationTracker;

        // CombineLatest emits only after both sources have produced a value, then re-emits on
        // every new value from either side, so a new selection event re-applies the last
        // connection event to the current port states.
        _internalStateObservable =
            _connectionMonitor.CombineLatest(_cloudCommunicationTracker,
                    (hiConnectionEvent, selectedInstrumentsEvent) => (hiConnectionEvent, selectedInstrumentsEvent))
                .Select(CalculateInSituState)
                .Do(state => { InSituState = state; })
                .DistinctUntilChanged()
                .Replay(1);
        // Connecting here starts tracking at once, even with no subscribers, until Dispose
        // releases the connection.
        _internalStateDisposable = _internalStateObservable.Connect();
    }


    public InSituExamState InSituState { get; private set; }

    public IDisposable Subscribe(IObserver<InSituExamState> observer)
    {
        return _internalStateObservable.Subscribe(observer);
    }

    /// <summary>
    /// The recomputed state is returned but not published, so subscribers and InSituState see the
    /// reset only when the next joined event arrives.
    /// </summary>
    public void CleanAfterVisit()
    {
        ClearSelectedInstruments();
        EstablishInSituState();
    }

    /// <summary>
    /// Selections must be applied before the connection event, so an event for a port selected in
    /// the same pair is not ignored.
    /// </summary>
    private InSituExamState CalculateInSituState((HiConnectionEventBase,
        SelectedHearingInstrumentsEventData) arg)
    {
        OnSelectedHearingInstrumentEvent(arg.Item2);
        return OnNextHiConnectionEvent(arg.Item1);
    }

    private void OnSelectedHearingInstrumentEvent(SelectedHearingInstrumentsEventData selectedInstrumentsEvent)
    {
        // Only pair-selection events register ports; connection-status events leave the dictionary
        // unchanged.
        if (selectedInstrumentsEvent is not SelectedHearingInstrumentsInfoEventData selectedInstrumentsInfoEvent) return;
        
        var leftInstrumentPort = selectedInstrumentsInfoEvent.SelectedHearingInstrumentPair?.LeftInstrument?.Port;
        var rightInstrumentPort = selectedInstrumentsInfoEvent.SelectedHearingInstrumentPair?.RightInstrument?.Port;

        // Ports already present keep their state, and if left and right report the same port it is
        // added once.
        if (!string.IsNullOrEmpty(leftInstrumentPort) && !_selectedInstruments.ContainsKey(leftInstrumentPort))
        {
            _selectedInstruments.Add(leftInstrumentPort, InSituHiState.Ready);
        }

        if (!string.IsNullOrEmpty(rightInstrumentPort) && !_selectedInstruments.ContainsKey(rightInstrumentPort))
        {
            _selectedInstruments.Add(rightInstrumentPort, InSituHiState.Ready);
        }
    }

    /// <summary>
    /// Per-port transitions: connected moves Unsettled to Ready, disconnected moves any state to
    /// Ready, either error kind moves InSitu to Unsettled, and a program change toggles between
    /// Ready and InSitu. Events for ports that are not selected change nothing.
    /// </summary>
    private InSituExamState OnNextHiConnectionEvent(HiConnectionEventBase connectionEvent)
    {
        switch (connectionEvent)
        {
            case HiConnectedEvent connectedEvent:
            {
                // The && short-circuit checks selection before the indexer, which would throw for
                // an unknown port.
                if (IsInstrumentSelected(connectedEvent.Port) &&
                    _selectedInstruments[connectedEvent.Port] == InSituHiState.Unsettled)
                {
                    UpdateStateForPort(connectedEvent.Port, InSituHiState.Ready);
                }

                break;
            }

            case HiDisconnectedEvent disconnectedEvent:
            {
                if (IsInstrumentSelected(disconnectedEvent.Port))
                {
                    UpdateStateForPort(disconnectedEvent.Port, InSituHiState.Ready);
                }

                break;
            }

            case HiConnectionErrorEvent connectionErrorEvent:
            {
                if (IsInstrumentSelected(connectionErrorEvent.Port) &&
                    _selectedInstruments[connectionErrorEvent.Port] == InSituHiState.InSitu)
                {
                    UpdateStateForPort(connectionErrorEvent.Port, InSituHiState.Unsettled);
                }

                break;
            }

            case HiErrorEvent errorEvent:
            {
                if (IsInstrumentSelected(errorEvent.Port) &&
                    _selectedInstruments[errorEvent.Port] == InSituHiState.InSitu)
                {
                    UpdateStateForPort(errorEvent.Port, InSituHiState.Unsettled);
                }

                break;
            }

            case HiProgramChangedEvent programChangedEvent:
            {
                if (IsInstrumentSelected(programChangedEvent.Port))
                {
                    // The two checks run in sequence, but after the switch to InSitu the program
                    // is the in-situ one, so the second check cannot undo it. An Unsettled port is
                    // left unchanged by program changes.
                    if (_selectedInstruments[programChangedEvent.Port] is InSituHiState.Ready &&
                        IsProgramInSitu(programChangedEvent.Program))
                    {
                        UpdateStateForPort(programChangedEvent.Port, InSituHiState.InSitu);
                    }

                    if (_selectedInstruments[programChangedEvent.Port] == InSituHiState.InSitu &&
                        !IsProgramInSitu(programChangedEvent.Program))
                    {
                        UpdateStateForPort(programChangedEvent.Port, InSituHiState.Ready);
                    }
                }

                break;
            }
        }

        return EstablishInSituState();
    }

    private void UpdateStateForPort(string port, InSituHiState newState)
    {
        _selectedInstruments[port] = newState;
    }

    /// <summary>
    /// With two or more ports, only the first two entries are compared. Example: InSitu and Ready
    /// gives Idle; InSitu and InSitu gives InExam; Unsettled and Ready gives Corrupted.
    /// </summary>
    private InSituExamState EstablishInSituState()
    {
        if (_selectedInstruments.Count == 0)
        {
            return InSituExamState.Idle;
        }

        if (_selectedInstruments.Count == 1)
        {
            return ChangeInSituState();
        }

        var bothInSituOrBothNotInSitu = _selectedInstruments.ElementAt(0).Value == _selectedInstruments.ElementAt(1).Value;
        var atLeastOneUnsettled = _selectedInstruments.Any(kvp => kvp.Value == InSituHiState.Unsettled);

        if (bothInSituOrBothNotInSitu || atLeastOneUnsettled)
        {
            return ChangeInSituState();
        }
        else
        {
            return InSituExamState.Idle;
        }
    }

    /// <summary>
    /// Order matters: all-InSitu is tested before any-Unsettled, so InExam wins; a single InSitu
    /// port gives InExam, not PotentiallyInExam.
    /// </summary>
    private InSituExamState ChangeInSituState()
    {
        if (_selectedInstruments.All(kvp => kvp.Value == InSituHiState.InSitu))
        {
            return InSituExamState.InExam;
        }

        if (_selectedInstruments.Any(kvp => kvp.Value == InSituHiState.Unsettled))
        {
            return InSituExamState.Corrupted;
        }

        if (_selectedInstruments.Any(kvp => kvp.Value == InSituHiState.InSitu))
        {
            return InSituExamState.PotentiallyInExam;
        }

        return InSituExamState.Idle;
    }

    private bool IsInstrumentSelected(string port)
    {
        return _selectedInstruments.ContainsKey(port);
    }
    
    private void ClearSelectedInstruments()
    {
        _selectedInstruments = new Dictionary<string, InSituHiState>();
    }

    /// <summary>
    /// The program name must not be null, because Equals is called on it.
    /// </summary>
    private static bool IsProgramInSitu(string programName) => programName.Equals(InSituProgramName, StringComparison.InvariantCultureIgnoreCase);

    /// <summary>
    /// Ends the connected pipeline, so no further states reach subscribers or InSituState.
    /// </summary>
    public void Dispose()
    {
        _internalStateDisposable?.Dispose();
    }
}
