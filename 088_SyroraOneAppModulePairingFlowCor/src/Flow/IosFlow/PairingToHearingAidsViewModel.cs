/*
 * Drives the iOS screen that pairs hearing instruments. On navigation it either runs
 * detect-and-connect or, when the session already holds a connection status for either side,
 * rebuilds the screen from that session state. Detect-and-connect checks for package updates,
 * detects a group, validates generation and then brand (routing onward with
 * IsUnsupportedHiDetected on either failure), then selects and connects, timing detection and
 * connection for the connectivity event logger. Session state changes set the per-side indicator
 * states, and the progress tracker turns those into percentages. Bound properties are mostly set
 * through RxApp's main-thread scheduler, and all subscriptions and the cancellation source live
 * between OnNavigatedTo and BeforeNavigatedFrom.
 */
using System;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiValidation;
using Syrora.OneApp.Lib.Hal.Pcs.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Connectivity;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.BluetoothConnectedDevices;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.Utils.Progress;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.HearingAidsProcessIndicator;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.Context;
using Syrora.OneApp.Module.PairingFlow.Core.LogPoints;
using Syrora.OneApp.Module.PairingFlow.Core.Progress;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.PairingFlow.Core.Flow.IosFlow;

public sealed class PairingToHearingAidsViewModel : ReactiveObject, INavigationAware, IContainBackButton
{
    /// <summary>
    /// Shared by both timed phases; Restart zeroes it before each one, so each logged Elapsed
    /// covers only its own phase.
    /// </summary>
    private readonly Stopwatch _stopwatch = new();

    private readonly IPairingManager _pairingManager;
    private readonly IHiidPackageInstaller _hiidPackageInstaller;
    private readonly IRoutingStrategy _routingStrategy;
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IProgressTracker<HearingAidProcessIndicatorState> _pairingProgressTracker;

    /// <summary>
    /// Built in the constructor from the per-side indicator properties and handed to the progress
    /// tracker in Initialize.
    /// </summary>
    private readonly IObservable<HearingAidProcessIndicatorState> _leftHiConnectionStateObservable;
    private readonly IObservable<HearingAidProcessIndicatorState> _rightHiConnectionStateObservable;
    /// <summary>
    /// Holds the percentage subscriptions and the session state subscription; Clear disposes them
    /// but leaves the container usable for a later OnNavigatedTo.
    /// </summary>
    private readonly CompositeDisposable _subscriptions = new();
    private readonly IHearingInstrumentsStateTracker _hearingInstrumentsStateTracker;
    private readonly InstrumentsGroup _selectedInstrumentsGroup;
    private readonly IHearingInstrumentGenerationValidator _hearingInstrumentGenerationValidator;
    private readonly IHearingInstrumentBrandValidator _hearingInstrumentBrandValidator;
    private readonly IAppLogger<PairingToHearingAidsViewModel> _logger;
    private readonly IConnectivityEventLogger _pairingFlowGodzillaLogger;

    /// <summary>
    /// Result of detection; null when no instruments were found, which sends the flow to the failed
    /// branch.
    /// </summary>
    private InstrumentsGroup? _detectedInstrumentsGroup;
    private CancellationTokenSource? _cancellationTokenSource;
    private Task? _connectionTask;

    public PairingToHearingAidsViewModel(
        IPairingManager pairingManager,
        IHiidPackageInstaller hiidPackageInstaller,
        IRoutingStrategy routingStrategy,
        ISessionStateTracker sessionStateTracker,
        IProgressTracker<HearingAidProcessIndicatorState> pairingProgressTracker,
        IHearingInstrumentsStateTracker hearingInstrumentsStateTracker,
        IHearingInstrumentGenerationValidator hearingInstrumentGenerationValidator,
        IHearingInstrumentBrandValidator hearingInstrumentBrandValidator,
        IAppLogger<PairingToHearingAidsViewModel> logger,
        IConnectivityEventLogger pairingFlowGodzillaLogger)
    {
        _pairingManager = pairingManager;
        _hiidPackageInstaller = hiidPackageInstaller;
        _routingStrategy = routingStrategy;
        _sessionStateTracker = sessionStateTracker;
        _pairingProgressTracker = pairingProgressTracker;
        _hearingInstrumentsStateTracker = hearingInstrumentsStateTracker;
        _hearingInstrumentGenerationValidator = hearingInstrumentGenerationValidator;
        _hearingInstrumentBrandValidator = hearingInstrumentBrandValidator;
        _logger = logger;
        _pairingFlowGodzillaLogger = pairingFlowGodzillaLogger;
        // Read once at construction and used only for the initial name label; a detected group
        // replaces the label later.
        _selectedInstrumentsGroup = _sessionStateTracker.CurrentState.SelectedHearingInstruments;

        // Create rather than CreateFromTask, because ContinueFlowAsync returns void.
        ContinueCommand = ReactiveCommand.Create(ContinueFlowAsync);
        GoBackCommand = ReactiveCommand.CreateFromTask(routingStrategy.RestartFlowAsync);
        TryAgainCommand = ReactiveCommand.CreateFromTask(routingStrategy.RestartFlowAsync);
        // IsLoadingTroubleshooting is tied to this command through WithIsExecutingProperty.
        GoToTroubleshootingCommand = ReactiveCommand.CreateFromTask(GoToTroubleshootingAsync)
            .WithIsExecutingProperty(this, vm => vm.IsLoadingTroubleshooting);

        // WhenAny emits the current value and then every change, so the tracker sees the starting
        // state as well.
        _leftHiConnectionStateObservable = this.WhenAny(x => x.LeftHearingAidProcessIndicatorState, state => state.Value);
        _rightHiConnectionStateObservable = this.WhenAny(x => x.RightHearingAidProcessIndicatorState, state => state.Value);
    }

    [Reactive]
    public string? NameLabelText { get; private set; } = string.Empty;

    /// <summary>
    /// Filled by the progress tracker from the left indicator state; see
    /// TrackHiConnectionStateObservable.
    /// </summary>
    [ObservableAsProperty]
    public int LeftHiIndicatorPercentage { get; }

    [ObservableAsProperty]
    public int RightHiIndicatorPercentage { get; }

    public ICommand ContinueCommand { get; }

    public ICommand GoBackCommand { get; }

    public ICommand GoToTroubleshootingCommand { get; }

    public ICommand TryAgainCommand { get; }

    [Reactive]
    public PairingResult PairingResult { get; private set; }

    [Reactive]
    public HearingAidProcessIndicatorState LeftHearingAidProcessIndicatorState { get; private set; }

    [Reactive]
    public HearingAidProcessIndicatorState RightHearingAidProcessIndicatorState { get; private set; }

    [Reactive]
    public bool IsGoBackEnabled { get; private set; }

    [ObservableAsProperty]
    public bool IsLoadingTroubleshooting { get; }

    public void OnNavigatedTo()
    {
        Initialize();
        _cancellationTokenSource = new CancellationTokenSource();

        // When neither side has a connection status, a fresh detect-and-connect starts; if either
        // side has one, no new connection runs and the screen is rebuilt from session state.
        if (_sessionStateTracker.CurrentState.LeftConnectionStatus is null
            && _sessionStateTracker.CurrentState.RightConnectionStatus is null)
        {
            // Not awaited; kept so BeforeNavigatedFrom can tell whether the work is still running.
            _connectionTask = RunDetectAndConnectAsync(_cancellationTokenSource);
        }
        else
        {
            RestoreValuesFromSessionState();
        }
    }

    public void BeforeNavigatedFrom()
    {
        // Cancellation is requested only while the task is unfinished; a completed or
        // never-started task leaves the source untouched.
        if (_connectionTask?.IsCompleted == false)
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
        }

        // Runs on every leave, whichever branch OnNavigatedTo took.
        DisposeObservables();
    }

    private void Initialize()
    {
        // Every shown side starts as InProgress before any result arrives; which sides are shown
        // depends on the bonded state.
        SetHearingInstrumentsState(HearingAidProcessIndicatorState.InProgress);
        SetNameLabelText(_selectedInstrumentsGroup);
        _subscriptions.Add(TrackHiConnectionStateObservable(_leftHiConnectionStateObservable, vm => vm.LeftHiIndicatorPercentage));
        _subscriptions.Add(TrackHiConnectionStateObservable(_rightHiConnectionStateObservable, vm => vm.RightHiIndicatorPercentage));
    }

    private void ContinueFlowAsync()
    {
        // Marks the hearing aids as connected for the next step; the returned navigation task is
        // not awaited.
        _routingStrategy.Context.AreHearingAidsConnected = true;
        _routingStrategy.GoNextAsync();
    }

    private Task GoToTroubleshootingAsync()
    {
        _routingStrategy.Context.AreHearingAidsConnected = false;
        return _routingStrategy.GoNextAsync();
    }

    private void RestoreValuesFromSessionState()
    {
        // Runs on the main-thread scheduler, like the other state updates here, so property
        // changes happen there.
        _ = RxApp.MainThreadScheduler.Schedule(() =>
        {
            OnSessionStateChanged(_sessionStateTracker.CurrentState);

            // No connection runs on this path to finish a side still InProgress, so such a side is
            // shown as Failed; for example, Left InProgress and Right Failed both end up Failed,
            // while other states are kept.
            LeftHearingAidProcessIndicatorState = LeftHearingAidProcessIndicatorState == HearingAidProcessIndicatorState.InProgress
                ? HearingAidProcessIndicatorState.Failed
                : LeftHearingAidProcessIndicatorState;

            RightHearingAidProcessIndicatorState = RightHearingAidProcessIndicatorState == HearingAidProcessIndicatorState.InProgress
                ? HearingAidProcessIndicatorState.Failed
                : RightHearingAidProcessIndicatorState;
        });
    }

    private async Task RunDetectAndConnectAsync(CancellationTokenSource cancellationTokenSource)
    {
        try
        {
            await DetectAndConnectAsync(cancellationTokenSource);
        }
        catch (Exception ex)
        {
            // Only an OperationCanceledException with a cancel actually requested on this source
            // counts as cancellation; any other exception, or that exception without a request, is
            // handled as a failure.
            var isCancelled = ex is OperationCanceledException && cancellationTokenSource.IsCancellationRequested;
            _logger.Debug($"Detection or connection ended early: {ex}");
            if (!isCancelled)
            {
                SetHearingInstrumentsState(HearingAidProcessIndicatorState.Failed);
            }

            // After a cancellation PairingResult keeps its value, but Back is enabled either way.
            _ = RxApp.MainThreadScheduler.Schedule(() =>
            {
                if (!isCancelled)
                {
                    PairingResult = PairingResult.Failed;
                }

                IsGoBackEnabled = true;
            });
        }
    }

    private async Task DetectAndConnectAsync(CancellationTokenSource cancellationTokenSource)
    {
        // Runs before detection; if it throws, detection never starts and the caller marks the
        // attempt failed.
        await _hiidPackageInstaller.CheckForHiidPackageUpdates();

        _stopwatch.Restart();
        _detectedInstrumentsGroup = await _pairingManager.DetectHearingInstrumentsAsync(cancellationTokenSource.Token);
        _stopwatch.Stop();

        // The first argument records whether detection found a group; the elapsed time covers
        // detection only.
        _pairingFlowGodzillaLogger.LogDetectionProcessCompletedEvent(_detectedInstrumentsGroup != null, _stopwatch.Elapsed);

        if (_detectedInstrumentsGroup != null)
        {
            // Generation is checked before brand, so a group that fails both is logged and routed
            // as a generation problem.
            if (!_hearingInstrumentGenerationValidator.IsValid(_detectedInstrumentsGroup))
            {
                _logger.Debug($"Incorrect generation: leftHiGeneration: {_detectedInstrumentsGroup.Left?.IdentificationData.FinalImageVersion} rightHiGeneration {_detectedInstrumentsGroup.Right?.IdentificationData.FinalImageVersion}");

                // Both invalid branches set the same flag and route onward without selecting or
                // connecting.
                _routingStrategy.Context.IsUnsupportedHiDetected = true;
                await _routingStrategy.GoNextAsync();
            }
            else if (!_hearingInstrumentBrandValidator.IsValid(_detectedInstrumentsGroup))
            {
                _logger.Debug($"Incorrect brand: leftHiBrand: {_detectedInstrumentsGroup.Left?.IdentificationData.InternalInstrumentBrand} rightHiBrand {_detectedInstrumentsGroup.Right?.IdentificationData.InternalInstrumentBrand}");

                _routingStrategy.Context.IsUnsupportedHiDetected = true;
                await _routingStrategy.GoNextAsync();
            }
            else
            {
                SetNameLabelText(_detectedInstrumentsGroup);

                // Subscribed before select and connect so that state changes during connection
                // reach the indicators, delivered on the main-thread scheduler.
                _subscriptions.Add(_sessionStateTracker
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(OnSessionStateChanged));
                await _pairingManager.SelectHearingInstrumentsAsync(_detectedInstrumentsGroup);

                _stopwatch.Restart();
                await _pairingManager.ConnectHearingInstrumentsAsync(_detectedInstrumentsGroup, cancellationTokenSource.Token);
                _stopwatch.Stop();

                // Per-side statuses are read from the session state after connect returns,
                // together with the connection time.
                _pairingFlowGodzillaLogger.LogConnectionProcessCompletedEvent(_sessionStateTracker.CurrentState.GetLeftGodzillaConnectionStatus(), _sessionStateTracker.CurrentState.GetRightGodzillaConnectionStatus(), _stopwatch.Elapsed);
            }
        }
        else
        {
            // No group was detected: every shown side is marked Failed and the result is set to
            // Failed.
            SetHearingInstrumentsState(HearingAidProcessIndicatorState.Failed);
            PairingResult = PairingResult.Failed;
        }

        // Back is enabled only after detection and connection end, whichever branch ran; an
        // exception above skips this line and is handled by the caller.
        _ = RxApp.MainThreadScheduler.Schedule(() => { IsGoBackEnabled = true; });
    }

    private void SetNameLabelText(InstrumentsGroup instrumentsGroup)
    {
        // Left name first, then right, then empty; for example, a right-only group with name "R"
        // gives "R".
        NameLabelText = instrumentsGroup.Left?.Name ?? instrumentsGroup.Right?.Name ?? string.Empty;
    }

    private void OnSessionStateChanged(ISessionState newSessionState)
    {
        LeftHearingAidProcessIndicatorState = newSessionState.SetHearingAidProcessIndicatorStateBySide(Side.Left);
        RightHearingAidProcessIndicatorState = newSessionState.SetHearingAidProcessIndicatorStateBySide(Side.Right);
        PairingResult = newSessionState.SetPairingState();

        // An UnfinishedUpdate result continues the flow at once and marks the hearing aids as
        // connected.
        if (PairingResult == PairingResult.UnfinishedUpdate)
        {
            ContinueFlowAsync();
        }
    }

    private void SetHearingInstrumentsState(HearingAidProcessIndicatorState hearingAidProcessIndicatorState)
    {
        _ = RxApp.MainThreadScheduler.Schedule(() =>
        {
            // With one bonded side only that side gets the given state and the other gets None;
            // for example, Right gives Left None and Right the state. Every other value, None
            // included, sets both sides.
            switch (_hearingInstrumentsStateTracker.PairingState)
            {
                case BondedHearingInstruments.Left:
                    LeftHearingAidProcessIndicatorState = hearingAidProcessIndicatorState;
                    RightHearingAidProcessIndicatorState = HearingAidProcessIndicatorState.None;
                    break;
                case BondedHearingInstruments.Right:
                    LeftHearingAidProcessIndicatorState = HearingAidProcessIndicatorState.None;
                    RightHearingAidProcessIndicatorState = hearingAidProcessIndicatorState;
                    break;
                default:
                    LeftHearingAidProcessIndicatorState = hearingAidProcessIndicatorState;
                    RightHearingAidProcessIndicatorState = hearingAidProcessIndicatorState;
                    break;
            }
        });
    }

    private void DisposeObservables()
    {
        _subscriptions.Clear();
    }

    private IDisposable TrackHiConnectionStateObservable(
        IObservable<HearingAidProcessIndicatorState> hiConnectionStateObservable,
        Expression<Func<PairingToHearingAidsViewModel, int>> propertySelector)
    {
        // The tracker maps each state stream to a percentage that backs the ObservableAsProperty;
        // the caller adds the returned disposable to _subscriptions.
        return _pairingProgressTracker.TrackProgress(hiConnectionStateObservable)
            .ToPropertyEx(this, propertySelector, scheduler: RxApp.MainThreadScheduler);
    }
}
