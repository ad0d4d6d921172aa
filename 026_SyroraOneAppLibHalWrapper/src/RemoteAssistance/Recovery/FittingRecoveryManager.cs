/*
 * Runs fitting recovery for the hearing instruments. It switches the session to fitting recovery
 * mode, picks instruments with unfinished fitting, and runs the recovery command on each in
 * parallel. It publishes a per-side (left/right) state through an observable and always returns
 * the session to interactive mode. Two states are kept: the current one, which is published, and
 * an unfinished snapshot taken on the first run. Successful sides are cleared from that snapshot
 * after each run, so a later run starts from the sides still pending.
 */
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.Recovery;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteAssistance.Recovery;
    
public sealed class FittingRecoveryManager : IFittingRecoveryManager
{
    public FittingRecoveryManager(
        IAppLogger<FittingRecoveryManager> logger, 
        IHiCommandExecutor commandExecutor,
        ISessionStateTracker sessionStateTracker, 
        ISessionManager sessionManager)
    {
        _logger = logger;
        _commandExecutor = commandExecutor;
        _sessionStateTracker = sessionStateTracker;
        _sessionManager = sessionManager;
        _currentRecoveryState = new GeneralRecoveryState();
        _unfinishedRecoveryState = new GeneralRecoveryState();
    }
    
    /// <summary>
    /// A plain Subject with no replay, so subscribers only see states published after they
    /// subscribe.
    /// </summary>
    public IObservable<GeneralRecoveryState> FittingRecoveryStateObservable => _recoveryStateSubject;
    
    public async Task StartFittingRecoveryAsync()
    {
        try
        {
            await _sessionManager.SetSessionModeAsync(new FittingRecoveryMode());

            var instrumentsToRecovery = GetUnfinishedFittingInstruments();
            // When no instrument is found, a reconnect through interactive mode is attempted; if
            // that finds none, the method returns, and the finally block below still runs.
            if (instrumentsToRecovery.Count == 0)
            {
                var isReconnectInitialized = await TryReconnectNotPresentInstruments();
                if (!isReconnectInitialized)
                {
                    return;
                }
            }

            // Queried again because the reconnect may have brought instruments back.
            instrumentsToRecovery = GetUnfinishedFittingInstruments();
            InitialiseRecoveryState(instrumentsToRecovery);
            await ApplyRecoveryAsync(instrumentsToRecovery);
        }
        catch (Exception exception)
        {
            _logger.Error(exception, "Fatal error during recovery");
        }
        finally
        {
            // Runs on success, early return and exception alike. The session goes back to
            // interactive mode first. Leftover InProgress sides then become Fail before
            // publishing, so the final published state never shows InProgress. Only after that are
            // successful sides cleared from the unfinished snapshot.
            await RebootForInteractiveModeConnectionAsync();

            ResetRecoveryStateInProgressToFailed();
            NotifyAboutNewState();
            RemoveSuccessfulRecoveryInstrumentsFromUnfinishedState();
        }
    }

    private Task ApplyRecoveryAsync(IEnumerable<IHearingInstrument> instruments)
    {
        return instruments.ForEachParallelAsync(async hi =>
        {
            _logger.Debug("Starting recovery process for instrument with port {Port} and side: {Side}", hi.Port, hi.Side);
            var recoveryResult = await _commandExecutor.ExecuteAsync<IFittingRecoveryCommand, IHearingInstrument>(hi);
            // Only ResultType.Success maps to Success; every other result type counts as Fail.
            var recoveryState = recoveryResult.ResultType == ResultType.Success 
                ? HiRecoveryState.Success 
                : HiRecoveryState.Fail;
            
            _logger.Debug("Recovery result: {ResultType} for {Side} HI with port: {Port}", recoveryResult.ResultType.ToString(), hi.Side, hi.Port);
            UpdateRecoveryState(recoveryState, hi.Side);
        });
    }
    
    /// <summary>
    /// Any side other than Left is written to the right slot.
    /// </summary>
    private void UpdateRecoveryState(HiRecoveryState state, InternalFramework.Side side)
    {
        if (side == InternalFramework.Side.Left)
        {
            _currentRecoveryState.LeftHiRecoveryState = state;
        }
        else
        {
            _currentRecoveryState.RightHiRecoveryState = state;
        }
    }
    
    /// <summary>
    /// On the first run, each side is set to InProgress if an instrument of that side is being
    /// recovered, otherwise None, and the result is saved as the unfinished snapshot. On later runs
    /// the instrument list is ignored and the snapshot is restored instead. Example: the first run
    /// covers both sides and left succeeds, so the snapshot becomes left None, right InProgress,
    /// and the next run starts from exactly that.
    /// </summary>
    private void InitialiseRecoveryState(IEnumerable<IHearingInstrument> instrumentsToRecovery)
    {
        if (_initialStateSet)
        {
            _currentRecoveryState = new GeneralRecoveryState(_unfinishedRecoveryState);
            NotifyAboutNewState();
            return;
        }

        var instruments = instrumentsToRecovery.ToList();

        _currentRecoveryState.LeftHiRecoveryState = instruments.Exists(x => x.Side == InternalFramework.Side.Left) 
            ? HiRecoveryState.InProgress 
            : HiRecoveryState.None;

        _currentRecoveryState.RightHiRecoveryState = instruments.Exists(x => x.Side == InternalFramework.Side.Right) 
            ? HiRecoveryState.InProgress 
            : HiRecoveryState.None;

        HandleInitialState();
        NotifyAboutNewState();
    }

    /// <summary>
    /// Prefers the session state's unfinished fitting instruments. If there are none, it falls back
    /// to the selected left and right instruments that have recoverable settings; the comparison
    /// with true also skips a null side. The result can be empty.
    /// </summary>
    private List<IHearingInstrument> GetUnfinishedFittingInstruments()
    {
        var connectedFittingInstruments = _sessionStateTracker.CurrentState.GetUnfinishedFittingInstruments().ToList();
        if (connectedFittingInstruments.Count > 0)
        {
            return connectedFittingInstruments;
        }
        
        var instruments = _sessionStateTracker.CurrentState.SelectedHearingInstruments;
        if(instruments.Left?.RecoverableSettingsFound == true)
        {
            connectedFittingInstruments.Add(instruments.Left);
        }
                
        if(instruments.Right?.RecoverableSettingsFound == true)
        {
            connectedFittingInstruments.Add(instruments.Right);
        }
        
        return connectedFittingInstruments;
    }
    
    private void NotifyAboutNewState()
    {
        // Each subscriber receives a new instance built from the current state rather than the
        // field itself.
        _recoveryStateSubject.OnNext(new GeneralRecoveryState(_currentRecoveryState));
    }
    
    private async Task RebootForInteractiveModeConnectionAsync()
    {
        // Task.Run unwraps the returned Task, so awaiting this waits until the session mode change
        // itself completes.
        await Task.Run(() => _sessionManager.SetSessionModeAsync(new InteractiveSessionMode()));
    }
    
    private void ResetRecoveryStateInProgressToFailed()
    {
        if (_currentRecoveryState.LeftHiRecoveryState == HiRecoveryState.InProgress)
        {
            _currentRecoveryState.LeftHiRecoveryState = HiRecoveryState.Fail;
        }
        if (_currentRecoveryState.RightHiRecoveryState == HiRecoveryState.InProgress)
        {
            _currentRecoveryState.RightHiRecoveryState = HiRecoveryState.Fail;
        }
    }
    
    private void RemoveSuccessfulRecoveryInstrumentsFromUnfinishedState()
    {
        if (_currentRecoveryState.LeftHiRecoveryState == HiRecoveryState.Success)
        {
            _unfinishedRecoveryState.LeftHiRecoveryState = HiRecoveryState.None;
        }

        if (_currentRecoveryState.RightHiRecoveryState == HiRecoveryState.Success)
        {
            _unfinishedRecoveryState.RightHiRecoveryState = HiRecoveryState.None;
        }
    }
    
    private async Task<bool> TryReconnectNotPresentInstruments()
    {
        // Publishes the pending sides from the snapshot before rebooting; before the first run has
        // set a snapshot, this is a freshly constructed state.
        _currentRecoveryState = new GeneralRecoveryState(_unfinishedRecoveryState);
        NotifyAboutNewState();
        await RebootForInteractiveModeConnectionAsync();
        
        var connectedFittingInstruments = GetUnfinishedFittingInstruments();
        if (connectedFittingInstruments.Count > 0)
        {
            // Instruments came back, so the session returns to recovery mode before the caller
            // continues.
            await _sessionManager.SetSessionModeAsync(new FittingRecoveryMode());
            return true;
        }

        ResetRecoveryStateInProgressToFailed();
        NotifyAboutNewState();
        return false;
    }

    /// <summary>
    /// Takes the snapshot once; the flag is never reset, so it covers the lifetime of this manager.
    /// </summary>
    private void HandleInitialState()
    {
        if (_initialStateSet)
        {
            return;
        }
        
        _unfinishedRecoveryState = new GeneralRecoveryState(_currentRecoveryState);
        _initialStateSet = true;
    }

    private readonly ISubject<GeneralRecoveryState> _recoveryStateSubject =
        new global::System.Reactive.Subjects.Subject<GeneralRecoveryState>();
    
    private IAppLogger<FittingRecoveryManager> _logger;
    private IHiCommandExecutor _commandExecutor;
    private ISessionStateTracker _sessionStateTracker;
    private ISessionManager _sessionManager;

    private GeneralRecoveryState _currentRecoveryState;
    private GeneralRecoveryState _unfinishedRecoveryState;
    private bool _initialStateSet;
}
