/*
 * View model for a screen that connects the hearing instruments chosen earlier in the pairing flow
 * and shows progress for each side. On navigation to it, the session state decides the path: if
 * neither side has a connection status yet, it selects and then connects the instruments through
 * the pairing manager; otherwise it rebuilds the screen from the current session state. Each
 * session state update sets the left and right indicator states and the pairing result. A progress
 * tracker turns those indicator states into the percentage properties. Leaving the screen clears
 * the subscriptions and cancels a connection that is still running.
 */
using System;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Connectivity;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.Utils.Progress;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.HearingAidsProcessIndicator;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.Context;
using Syrora.OneApp.Module.PairingFlow.Core.LogPoints;
using Syrora.OneApp.Module.PairingFlow.Core.Progress;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.PairingFlow.Core.Flow.AndroidFlow;

public sealed class ConnectingToHearingAidsViewModel : OneAppViewModel, INavigationAware, IContainBackButton
{
    /// <summary>
    /// Times only the ConnectHearingInstrumentsAsync call, and the elapsed time is passed to the
    /// connectivity event logger.
    /// </summary>
    private readonly Stopwatch _stopwatch = new Stopwatch();
    private readonly IPairingManager _pairingManager;
    private readonly IRoutingStrategy _routingStrategy;
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IProgressTracker<HearingAidProcessIndicatorState> _pairingProgressTracker;
    /// <summary>
    /// Built once in the constructor but subscribed anew in each Initialize call, so each visit to
    /// the screen gets fresh percentage tracking.
    /// </summary>
    private readonly IObservable<HearingAidProcessIndicatorState> _leftHiConnectionStateObservable;
    private readonly IObservable<HearingAidProcessIndicatorState> _rightHiConnectionStateObservable;
    private readonly InstrumentsGroup _selectedInstrumentsGroup;
    /// <summary>
    /// Cleared rather than disposed when leaving, so the same container can take new subscriptions
    /// on the next OnNavigatedTo.
    /// </summary>
    private readonly CompositeDisposable _subscriptions = new CompositeDisposable();
    private readonly IConnectivityEventLogger _eventLogger;
    /// <summary>
    /// A new source is created on each OnNavigatedTo; BeforeNavigatedFrom cancels and disposes it
    /// only while the connection task has not completed.
    /// </summary>
    private CancellationTokenSource? _cancellationTokenSource;
    private Task? _connectionTask;
    
    public ConnectingToHearingAidsViewModel(IPairingManager pairingManager,
        IRoutingStrategy routingStrategy,
        ISessionStateTracker sessionStateTracker,
        IProgressTracker<HearingAidProcessIndicatorState> pairingProgressTracker,
        IConnectivityEventLogger eventLogger)
    {
        _pairingManager = pairingManager;
        _routingStrategy = routingStrategy;
        _sessionStateTracker = sessionStateTracker;
        _pairingProgressTracker = pairingProgressTracker;
        _eventLogger = eventLogger;
        // The selected group is read once here, so every later step on this screen works with this
        // same group.
        _selectedInstrumentsGroup = _routingStrategy.Context.SelectedInstruments;

        ContinueCommand = ReactiveCommand.CreateFromTask(ContinueOnConnected)
            .WithExecutionBlocker(this);
        GoBackCommand = ReactiveCommand.CreateFromTask(GoBackButtonPressedAsync)
            .WithExecutionBlocker(this);
        TryAgainCommand = ReactiveCommand.CreateFromTask(routingStrategy.RestartFlowAsync)
            .WithExecutionBlocker(this);
        GoToTroubleshootingCommand = ReactiveCommand.CreateFromTask(routingStrategy.GoNextAsync)
            .WithExecutionBlocker(this);

        // WhenAny emits the current value on subscription and then every change, so tracking
        // starts from the state that Initialize sets.
        _leftHiConnectionStateObservable = this.WhenAny(x => x.LeftHearingAidProcessIndicatorState, state => state.Value);
        _rightHiConnectionStateObservable = this.WhenAny(x => x.RightHearingAidProcessIndicatorState, state => state.Value);
    }

    public ICommand ContinueCommand { get; }

    public ICommand GoBackCommand { get; }

    public ICommand GoToTroubleshootingCommand { get; }

    public ICommand TryAgainCommand { get; }

    /// <summary>
    /// Written only through ToPropertyEx in TrackHiConnectionStateObservable, on the main thread
    /// scheduler.
    /// </summary>
    [ObservableAsProperty] public int LeftHiIndicatorPercentage { get; }

    [Reactive] public PairingResult PairingResult { get; private set; }

    [Reactive] public HearingAidProcessIndicatorState LeftHearingAidProcessIndicatorState { get; private set; }

    [Reactive] public HearingAidProcessIndicatorState RightHearingAidProcessIndicatorState { get; private set; }

    [ObservableAsProperty] public int RightHiIndicatorPercentage { get; }

    [Reactive] public string NameLabelText { get; private set; } = string.Empty;

    /// <summary>
    /// Becomes true once the connection finishes or faults; until then GoBackButtonPressedAsync
    /// does nothing.
    /// </summary>
    [Reactive] public bool IsGoBackEnabled { get; private set; }

    public void OnNavigatedTo()
    {
        _cancellationTokenSource = new CancellationTokenSource();

        // Runs before the branch, so indicator states start from the selection and only later come
        // from the session state.
        Initialize();

        // With no connection status on either side, no connection has happened yet, so one is
        // started.
        if (_sessionStateTracker.CurrentState.RightConnectionStatus == null
            && _sessionStateTracker.CurrentState.LeftConnectionStatus == null)
        {
            _connectionTask = ConnectAsync(_cancellationTokenSource);
            // OnlyOnFaulted means a cancelled connection, for example after leaving the screen,
            // does not mark the pairing as failed; the property writes are scheduled on the main
            // thread.
            _connectionTask.ContinueWith(task =>
            {
                Debug.WriteLine(task.Exception);
                RxApp.MainThreadScheduler.Schedule(() =>
                {
                    PairingResult = PairingResult.Failed;
                    IsGoBackEnabled = true;
                });
            }, TaskContinuationOptions.OnlyOnFaulted);
        }
        else
        {
            // Indicates that the connection is already completed, so we need to restore the correct state
            RestoreStateFromSessionState();
        }
    }

    public void BeforeNavigatedFrom()
    {
        // Disposes every tracked subscription, including the session state subscription added in
        // ConnectAsync, so no updates reach this view model after it is left.
        _subscriptions.Clear();

        // _connectionTask stays null on the restore path, so nothing is cancelled there.
        if (_connectionTask?.IsCompleted == false) // If the connection is started but not completed, we need to cancel the connection
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
        }
    }

    private void Initialize()
    {
        // Prefers the left instrument's name, then the right's; with neither selected the label is
        // empty.
        NameLabelText = _selectedInstrumentsGroup.Left?.Name ?? _selectedInstrumentsGroup.Right?.Name ?? string.Empty;
        LeftHearingAidProcessIndicatorState = InitializeProcessIndicatorState(Side.Left);
        RightHearingAidProcessIndicatorState = InitializeProcessIndicatorState(Side.Right);
        _subscriptions.Add(TrackHiConnectionStateObservable(_leftHiConnectionStateObservable,
            vm => vm.LeftHiIndicatorPercentage));
        _subscriptions.Add(TrackHiConnectionStateObservable(_rightHiConnectionStateObservable,
            vm => vm.RightHiIndicatorPercentage));
    }

    private void RestoreStateFromSessionState()
    {
        // The session state is applied on the main thread, like the other writes to the bound
        // properties.
        RxApp.MainThreadScheduler.Schedule(() =>
        {
            OnSessionStateChanged(_sessionStateTracker.CurrentState);

            if (RightHearingAidProcessIndicatorState ==
                HearingAidProcessIndicatorState.InProgress) // So no stale state affects the animation
            {
                // Setting the state directly is better for performance here, because otherwise it would be in animation forever.
                RightHearingAidProcessIndicatorState = HearingAidProcessIndicatorState.Success;
            }

            if (LeftHearingAidProcessIndicatorState ==
                HearingAidProcessIndicatorState.InProgress) // So no stale state affects the animation
            {
                LeftHearingAidProcessIndicatorState = HearingAidProcessIndicatorState.Success;
            }
        });
    }

    private HearingAidProcessIndicatorState InitializeProcessIndicatorState(Side side)
    {
        // Example: a selected right instrument gives InProgress; no right instrument but a
        // companion on that side gives Success; otherwise None.
        var selectedInstrument = side == Side.Left ? _selectedInstrumentsGroup.Left : _selectedInstrumentsGroup.Right;
        if (selectedInstrument is not null)
        {
            return HearingAidProcessIndicatorState.InProgress;
        } 
        
        return _selectedInstrumentsGroup.IsHearingInstrumentNotPresentAndIsACompanion(side)
                ? HearingAidProcessIndicatorState.Success
                : HearingAidProcessIndicatorState.None;
    }

    private async Task ConnectAsync(CancellationTokenSource cancellationTokenSource)
    {
        // Selection completes before the session state subscription is added, so the updates seen
        // on this screen are those after selection, including every change made while connecting.
        await _pairingManager.SelectHearingInstrumentsAsync(_selectedInstrumentsGroup);

        _subscriptions.Add(_sessionStateTracker.ObserveOn(RxApp.MainThreadScheduler).Subscribe(OnSessionStateChanged));

        _stopwatch.Restart();
        // Cancellation comes from BeforeNavigatedFrom through this token.
        await _pairingManager.ConnectHearingInstrumentsAsync(_selectedInstrumentsGroup, cancellationTokenSource.Token);
        _stopwatch.Stop();

        // Logs both sides' final connection statuses together with the connection duration.
        _eventLogger.LogConnectionProcessCompletedEvent(
            _sessionStateTracker.CurrentState.GetLeftGodzillaConnectionStatus(),
            _sessionStateTracker.CurrentState.GetRightGodzillaConnectionStatus(),
            _stopwatch.Elapsed);

        RxApp.MainThreadScheduler.Schedule(() => { IsGoBackEnabled = true; });
    }

    private void OnSessionStateChanged(ISessionState newSessionState)
    {
        // Replaces the indicator states from Initialize with states derived from the session,
        // which in turn feed the percentage tracking.
        LeftHearingAidProcessIndicatorState = newSessionState.SetHearingAidProcessIndicatorStateBySide(Side.Left);
        RightHearingAidProcessIndicatorState = newSessionState.SetHearingAidProcessIndicatorStateBySide(Side.Right);
        PairingResult = newSessionState.SetPairingState();
        // An unfinished update moves on automatically without waiting for the user; the navigation
        // task is discarded.
        if (PairingResult == PairingResult.UnfinishedUpdate)
        {
            _ = ContinueOnConnected();
        }
    }

    private Task ContinueOnConnected()
    {
        // Set before GoNextAsync so the routing context already records the connection when the
        // next step runs.
        _routingStrategy.Context.AreHearingAidsConnected = true;
        return _routingStrategy.GoNextAsync();
    }

    private Task GoBackButtonPressedAsync()
    {
        // Example: before completion IsGoBackEnabled is false and the press returns a completed
        // task; after it the flow restarts.
        return IsGoBackEnabled ? _routingStrategy.RestartFlowAsync() : Task.CompletedTask;
    }

    private IDisposable TrackHiConnectionStateObservable(IObservable<HearingAidProcessIndicatorState> hiConnectionStateObservable, Expression<Func<ConnectingToHearingAidsViewModel, int>> propertySelector)
    {
        // TrackProgress maps indicator states to integer percentages; ToPropertyEx makes them the
        // value behind the given ObservableAsProperty.
        return _pairingProgressTracker.TrackProgress(hiConnectionStateObservable)!.ToPropertyEx(this, propertySelector, scheduler: RxApp.MainThreadScheduler);
    }
}
