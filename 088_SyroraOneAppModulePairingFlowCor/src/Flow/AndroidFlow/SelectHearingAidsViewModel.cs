/*
 * Lets the user pick one hearing-instrument group from a detection that streams groups in as they
 * are found. OnNavigatedTo starts detection only while the context holds no selected instruments,
 * so returning after a valid choice does not rescan. During detection, emitted groups are merged
 * into DetectedInstrumentsGroupList by serial number. When detection ends without cancellation,
 * IsDetectionFinished enables the pair and try-again commands and every listed group becomes
 * selectable. Pairing validates generation and then brand, writes either the unsupported flag or
 * the chosen group into the routing context, and advances.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;
using System.Windows.Input;
using DynamicData.Binding;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.Context;
using ReactiveUI.Fody.Helpers;
using System.Threading.Tasks;
using System.Threading;
using DynamicData;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiValidation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Connectivity;

namespace Syrora.OneApp.Module.PairingFlow.Core.Flow.AndroidFlow;

public sealed class SelectHearingAidsViewModel : OneAppViewModel, INavigationAware, IContainBackButton
{
    private readonly Stopwatch _stopwatch = new();
    private readonly IRoutingStrategy _routingStrategy;
    private readonly IPairingManager _pairingManager;
    private readonly IHearingInstrumentGenerationValidator _hearingInstrumentGenerationValidator;
    private readonly IHearingInstrumentBrandValidator _hearingInstrumentBrandValidator;
    private readonly IAppLogger<SelectHearingAidsViewModel> _logger;
    private readonly IConnectivityEventLogger _eventLogger;
    private CancellationTokenSource? _cancellationTokenSource;
    private Task? _detectionTask;
    /// <summary>
    /// Holds the group currently marked IsSelected; SelectItem clears the previous one before
    /// setting a new one.
    /// </summary>
    private HearingAidsGroup? _selectedHearingInstruments;

    [Reactive]
    public bool IsDetectionFinished { get; private set; }

    [Reactive]
    public bool CanSelectHearingInstruments { get; private set; }

    public SelectHearingAidsViewModel(IRoutingStrategy routingStrategy,
                                      IPairingManager pairingManager,
                                      IHearingInstrumentGenerationValidator validator,
                                      IHearingInstrumentBrandValidator hearingInstrumentBrandValidator,
                                      IAppLogger<SelectHearingAidsViewModel> logger,
                                      IConnectivityEventLogger eventLogger)
    {
        _routingStrategy = routingStrategy;
        _pairingManager = pairingManager;
        _hearingInstrumentGenerationValidator = validator;
        _hearingInstrumentBrandValidator = hearingInstrumentBrandValidator;
        _logger = logger;
        _eventLogger = eventLogger;
        // PairCommand and TryAgainCommand share this gate, so neither can run until a detection
        // has finished without cancellation.
        var canPair = this.WhenAnyValue(x => x.IsDetectionFinished);

        GoBackCommand = ReactiveCommand.CreateFromTask(_routingStrategy.GoBackToAsync)
                                       .WithExecutionBlocker(this);

        PairCommand = ReactiveCommand.CreateFromTask(PairSelectedInstrumentsAsync, canPair)
                                     .WithExecutionBlocker(this);

        TryAgainCommand = ReactiveCommand.CreateFromTask(RestartFlow, canPair)
                                         .WithExecutionBlocker(this);

        SelectItemCommand = ReactiveCommand.Create<HearingAidsGroup>(SelectItem)
                                           .WithExecutionBlocker(this);
    }

    private Task RestartFlow()
    {
        return _routingStrategy.RestartFlowAsync();
    }

    public ICommand PairCommand { get; }

    public ICommand TryAgainCommand { get; }

    public ICommand GoBackCommand { get; }

    public ICommand SelectItemCommand { get; }

    public ObservableCollectionExtended<HearingAidsGroup> DetectedInstrumentsGroupList { get; } = new();

    public void OnNavigatedTo()
    {
        // A non-null SelectedInstruments, which PairSelectedInstrumentsAsync sets on a valid
        // choice, suppresses a new detection.
        if (_routingStrategy.Context.SelectedInstruments is null)
        {
            _cancellationTokenSource = new CancellationTokenSource();
            _detectionTask = DetectAllAsync(_cancellationTokenSource);
        }
    }

    public void BeforeNavigatedFrom()
    {
        // The pattern is false when the task is null, so leaving before any detection started does
        // nothing.
        if (_detectionTask is { IsCompleted: false })
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
        }
    }

    private void SelectItem(HearingAidsGroup group)
    {
        // Deselects the previous group. If that group was not a complete pair, the
        // companion-not-found confirmation is reset to false. Choosing the same group again
        // deselects and then reselects it, leaving it selected.
        if (_selectedHearingInstruments is not null)
        {
            if (!_selectedHearingInstruments.IsCompletePair)
            {
                _routingStrategy.Context.IsCompanionNotFoundConfirmed = false;
            }

            _selectedHearingInstruments.IsSelected = false;
        }

        _selectedHearingInstruments = group;
        _selectedHearingInstruments.IsSelected = true;
        CanSelectHearingInstruments = true;
    }

    private async Task PairSelectedInstrumentsAsync()
    {
        // Without a selection the command does nothing and the page stays put.
        if (_selectedHearingInstruments is not null)
        {
            if (!_hearingInstrumentGenerationValidator.IsValid(_selectedHearingInstruments.InstrumentsGroup))
            {
                var left = _selectedHearingInstruments.InstrumentsGroup.Left?.IdentificationData.FinalImageVersion;
                var right = _selectedHearingInstruments.InstrumentsGroup.Right?.IdentificationData.FinalImageVersion;

                _logger.Debug($"Incorrect generation: leftHiGeneration: {left} rightHiGeneration {right}",
                              nameof(PairSelectedInstrumentsAsync));
                _routingStrategy.Context.IsUnsupportedHiDetected = true;
            } else if (!_hearingInstrumentBrandValidator.IsValid(_selectedHearingInstruments.InstrumentsGroup))
            {
                var left = _selectedHearingInstruments.InstrumentsGroup.Left?.IdentificationData.InternalInstrumentBrand;
                var right = _selectedHearingInstruments.InstrumentsGroup.Right?.IdentificationData.InternalInstrumentBrand;

                _logger.Debug($"Incorrect brand: leftHiBrand: {left} rightHiBrand {right}",
                              nameof(PairSelectedInstrumentsAsync));

                _routingStrategy.Context.IsUnsupportedHiDetected = true;
            }
            else
            {
                // Setting SelectedInstruments as well makes OnNavigatedTo skip detection if the
                // user comes back to this page.
                _routingStrategy.Context.DetectedInstruments = _routingStrategy.Context.SelectedInstruments =
                    _selectedHearingInstruments.InstrumentsGroup;
            }

            // Navigation follows in every branch; unsupported groups are signalled by the context
            // flag rather than by DetectedInstruments.
            await _routingStrategy.GoNextAsync();
        }
    }

    private async Task DetectAllAsync(CancellationTokenSource cancellationTokenSource)
    {
        // Only groups already listed are disabled here; the list is never cleared, so entries from
        // an earlier run remain.
        IsDetectionFinished = false;
        ItemsSelectionEnabled(IsDetectionFinished);

        _stopwatch.Restart();

        // Groups arrive on the main thread while detection runs. The using block ends the
        // subscription once the detection call returns, including after cancellation.
        using (_pairingManager.DetectedInstrumentGroupsObservable
                              .ObserveOn(RxApp.MainThreadScheduler)
                              .Subscribe(UpdateDetectedInstrumentsCollection))
        {
            await _pairingManager.DetectAllHearingInstrumentsAsync(cancellationTokenSource.Token);
        }

        _stopwatch.Stop();

        // Success is judged by whether the list holds any group at all.
        _eventLogger.LogDetectionProcessCompletedEvent(DetectedInstrumentsGroupList.Any(), _stopwatch.Elapsed);

        // A cancelled run leaves IsDetectionFinished false, which keeps pair and try-again
        // disabled.
        if (!cancellationTokenSource.IsCancellationRequested)
        {
            IsDetectionFinished = true;
            ItemsSelectionEnabled(IsDetectionFinished);
        }
    }

    private void ItemsSelectionEnabled(bool isEnabled)
    {
        foreach (var group in DetectedInstrumentsGroupList)
        {
            group.IsSelectEnabled = isEnabled;
        }
    }

    private void UpdateDetectedInstrumentsCollection(IEnumerable<InstrumentsGroup> detectedInstruments)
    {
        var list = detectedInstruments.ToList();
        foreach (var item in list)
        {
            // An existing entry matches when either side's serial number agrees. For example, a
            // listed left-only group with serial A is updated in place by a later emission
            // carrying left A and right B, so the HearingAidsGroup object, and any selection on
            // it, survives updates. Entries are never removed.
            var group = DetectedInstrumentsGroupList.FirstOrDefault(x => IsSerialNumberEqual(x.InstrumentsGroup.Left, item.Left) ||
                                                                         IsSerialNumberEqual(x.InstrumentsGroup.Right, item.Right));

            if (group is not null)
            {
                group.InstrumentsGroup = item;
            } else
            {
                DetectedInstrumentsGroupList.Add(new HearingAidsGroup { InstrumentsGroup = item });
            }
        }
    }

    private bool IsSerialNumberEqual(IHearingInstrument? first, IHearingInstrument? second)
    {
        // An empty or missing serial on the first instrument never matches, so two groups that
        // both lack a left instrument are not merged on that side.
        if (!string.IsNullOrEmpty(first?.GetSerialNumber()))
        {
            return string.Equals(first?.GetSerialNumber(), second?.GetSerialNumber());
        }

        return false;
    }
}
