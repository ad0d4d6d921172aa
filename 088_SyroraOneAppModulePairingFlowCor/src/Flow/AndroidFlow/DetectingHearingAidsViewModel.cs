/*
 * Drives a hearing-instrument detection page: on arrival it resets the pairing session and
 * context, checks for package updates, runs a single detection, and then validates and routes the
 * result. The detection outcome is exposed through ProgressStatus. That status feeds a progress
 * tracker, and the tracker's percentage together with the status selects a localized step or
 * failure text. OnNavigatedTo starts the detection task and the subscriptions, and
 * BeforeNavigatedFrom cancels an unfinished detection and drops the subscriptions, so the two run
 * as a pair. Results reach the next page only through the routing strategy's Context.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiValidation;
using Syrora.OneApp.Lib.Hal.Pcs.Contracts;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Connectivity;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.Utils.Progress;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.ProgressBar;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.PairingFlow.Core.Flow.AndroidFlow;

public sealed class DetectingHearingAidsViewModel : OneAppViewModel, INavigationAware
{
    private readonly Stopwatch _stopwatch = new();
    private readonly IPairingManager _pairingManager;
    private readonly IHiidPackageInstaller _hiidPackageInstaller;
    private readonly ILocalizer _localizer;
    private readonly IRoutingStrategy _routingStrategy;
    private readonly IProgressTracker<ProgressState> _pairingProgressTracker;
    private readonly IObservable<ProgressState> _detectionStateObservable;
    private readonly CompositeDisposable _subscriptions;
    private readonly IHearingInstrumentGenerationValidator _hearingInstrumentGenerationValidator;
    private readonly IHearingInstrumentBrandValidator _hearingInstrumentBrandValidator;
    private readonly IAppLogger<DetectingHearingAidsViewModel> _logger;
    private readonly IConnectivityEventLogger _eventLogger;
    private CancellationTokenSource? _cancellationTokenSource;
    private Task? _detectionTask;

    public DetectingHearingAidsViewModel(
        IPairingManager pairingManager,
        IHiidPackageInstaller hiidPackageInstaller,
        ILocalizer localizer,
        IProgressTracker<ProgressState> pairingProgressTracker,
        IRoutingStrategy routingStrategy,
        IHearingInstrumentGenerationValidator hearingInstrumentGenerationValidator,
        IHearingInstrumentBrandValidator hearingInstrumentBrandValidator,
        IAppLogger<DetectingHearingAidsViewModel> logger,
        IConnectivityEventLogger eventLogger)
    {
        _pairingManager = pairingManager;
        _localizer = localizer;
        _routingStrategy = routingStrategy;
        _pairingProgressTracker = pairingProgressTracker;
        // Emits the current ProgressStatus on subscription and again on each change, so the
        // progress tracker first sees Active and later sees Failed when detection returns nothing.
        _detectionStateObservable = this.WhenAny(x => x.ProgressStatus, state => state.Value);
        _hearingInstrumentGenerationValidator = hearingInstrumentGenerationValidator;
        _hearingInstrumentBrandValidator = hearingInstrumentBrandValidator;
        _logger = logger;
        _eventLogger = eventLogger;
        _hiidPackageInstaller = hiidPackageInstaller;
        _subscriptions = new CompositeDisposable();

        // Restarts the whole flow rather than re-running detection on this page.
        TryAgainCommand = ReactiveCommand.CreateFromTask(_routingStrategy.RestartFlowAsync).WithExecutionBlocker(this);

        GoToTroubleshootingCommand = ReactiveCommand.CreateFromTask(_routingStrategy.GoNextAsync)
                                                    .WithIsExecutingProperty(this, vm => vm.IsLoadingTroubleshooting)
                                                    .WithExecutionBlocker(this);
    }

    public ICommand GoToTroubleshootingCommand { get; }

    public ICommand TryAgainCommand { get; }

    [ObservableAsProperty]
    public bool IsLoadingTroubleshooting { get; }

    [ObservableAsProperty]
    public string DetectionStateDescription { get; }

    [Reactive]
    public ProgressState ProgressStatus { get; private set; } = ProgressState.Active;

    [ObservableAsProperty]
    public int PercentProgress { get; set; }

    public void OnNavigatedTo()
    {
        _cancellationTokenSource = new CancellationTokenSource();
        _detectionTask = DetectAsync(_cancellationTokenSource);

        // The tracker turns the status stream into a percentage that is written to PercentProgress
        // on the main thread; the subscription is kept so BeforeNavigatedFrom can end it.
        _subscriptions.Add(TrackHiConnectionStateObservable(_detectionStateObservable, vm => vm.PercentProgress));

        // Recomputed whenever either input changes; DistinctUntilChanged drops repeats, so a move
        // from 22 to 30 percent stays in step 1 and raises no new description.
        _subscriptions.Add(
            this.WhenAny(
                    x => x.PercentProgress,
                    x => x.ProgressStatus,
                    (p, s) => GetCurrentDescription(p.Value, s.Value))
                .ObserveOn(RxApp.MainThreadScheduler)
                .DistinctUntilChanged()
                .ToPropertyEx(this, x => x.DetectionStateDescription));
    }

    private string GetCurrentDescription(int percent, ProgressState state)
    {
        // Buckets of 21 percent select the step text: 0–20 is step 0, 21–41 is step 1, 50 gives 50
        // / 21 = 2, and 84–104 is step 4, so 100 still shows step 4. A Failed status overrides the
        // percentage entirely.
        var currentStep = percent / 21;

        return state == ProgressState.Failed ? _localizer.GetString("PairingFlow_DetectingHearingAids_ProgressFailedText") : GetValueString(currentStep);
    }

    private string GetValueString(int step)
    {
        // Steps outside 0–4, such as 105 / 21 = 5, yield an empty description.
        return step switch
        {
            0 => _localizer.GetString("PairingFlow_DetectingHearingAids_ProgressStep0Text"),
            1 => _localizer.GetString("PairingFlow_DetectingHearingAids_ProgressStep1Text"),
            2 => _localizer.GetString("PairingFlow_DetectingHearingAids_ProgressStep2Text"),
            3 => _localizer.GetString("PairingFlow_DetectingHearingAids_ProgressStep3Text"),
            4 => _localizer.GetString("PairingFlow_DetectingHearingAids_ProgressStep4Text"),
            _ => string.Empty
        };
    }

    public void BeforeNavigatedFrom()
    {
        // Relies on OnNavigatedTo having assigned the task; cancellation is only requested while
        // detection is still running.
        if (!_detectionTask!.IsCompleted)
        {
            _cancellationTokenSource?.Cancel();
        }

        // Clear disposes every subscription but leaves the composite usable, so a later
        // OnNavigatedTo can add new ones.
        DisposeObservables();
    }

    private async Task DetectAsync(CancellationTokenSource cancellationTokenSource)
    {
        // Reinitializing the session and nulling the context results first keeps an earlier
        // attempt's instruments or unsupported flag from carrying into this run.
        await ClearSessionAsync();

        await _hiidPackageInstaller.CheckForHiidPackageUpdates();

        // Only the detection call is timed, not the session reset or the update check.
        _stopwatch.Restart();
        var instruments = await _pairingManager.DetectHearingInstrumentsAsync(cancellationTokenSource.Token);
        _stopwatch.Stop();

        // Logged even when the page was left mid-detection, with success meaning a non-null group.
        _eventLogger.LogDetectionProcessCompletedEvent(instruments is not null, _stopwatch.Elapsed);

        // After cancellation the page has been left, so neither the failed state nor navigation is
        // applied.
        if (!cancellationTokenSource.IsCancellationRequested)
        {
            if (instruments is not null)
            {
                await OnHearingInstrumentsDetected(instruments);
            } else
            {
                // Setting Failed propagates through the status stream to the progress tracker and
                // switches the description to the failure text.
                ProgressStatus = ProgressState.Failed;
            }
        }
    }

    private async Task OnHearingInstrumentsDetected(Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup.InstrumentsGroup detectedInstruments)
    {
        // Generation is checked before brand. A group failing either check is marked unsupported,
        // and DetectedInstruments stays null from ClearSessionAsync. GoNextAsync runs in all three
        // branches.
        if (!_hearingInstrumentGenerationValidator.IsValid(detectedInstruments))
        {
            _logger.Debug($"Incorrect generation: leftHiGeneration: {detectedInstruments.Left?.IdentificationData.FinalImageVersion} rightHiGeneration {detectedInstruments.Right?.IdentificationData.FinalImageVersion}",
                          nameof(OnHearingInstrumentsDetected));

            _routingStrategy.Context.IsUnsupportedHiDetected = true;
        } else if (!_hearingInstrumentBrandValidator.IsValid(detectedInstruments))
        {
            _logger.Debug($"Incorrect brand: leftHiBrand: {detectedInstruments.Left?.IdentificationData.InternalInstrumentBrand} rightHiBrand {detectedInstruments.Right?.IdentificationData.InternalInstrumentBrand}",
                          nameof(OnHearingInstrumentsDetected));

            _routingStrategy.Context.IsUnsupportedHiDetected = true;
        } else
        {
            _routingStrategy.Context.DetectedInstruments = detectedInstruments;
        }

        await _routingStrategy.GoNextAsync();
    }

    private async Task ClearSessionAsync()
    {
        await _pairingManager.ReinitializeSessionAsync();
        _routingStrategy.Context.DetectedInstruments = null;
        _routingStrategy.Context.SelectedInstruments = null;
        _routingStrategy.Context.IsUnsupportedHiDetected = false;
    }

    private void DisposeObservables()
    {
        _subscriptions.Clear();
    }

    /// <summary>
    /// Returns the property-binding subscription so the caller can register it for disposal.
    /// </summary>
    private IDisposable TrackHiConnectionStateObservable(IObservable<ProgressState> detectionStateObservable, System.Linq.Expressions.Expression<Func<DetectingHearingAidsViewModel, int>> propertySelector)
    {
        var trackHiConnectionStateObservable = _pairingProgressTracker.TrackProgress(detectionStateObservable);

        return trackHiConnectionStateObservable.ToPropertyEx(
            this,
            propertySelector,
            scheduler: RxApp.MainThreadScheduler);
    }
}
