/*
 * Runs a firmware update for the left and right hearing instruments and then moves the flow to a
 * result screen. On navigation it builds one update package per side that has data, stops with a
 * before-apply failure if any package is missing, and otherwise subscribes telemetry observers to
 * the update manager's events. It binds per-side progress properties to update state and runs the
 * update. It then stores the result in the flow context before moving to the next step.
 * Subscriptions are kept in one list and released in a finally block once the update ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdatePackage;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateStates;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Utils.Progress;
using Syrora.OneApp.Module.WFU.Core.Navigation;
using Syrora.OneApp.Module.WFU.Core.Navigation.Context;
using Syrora.OneApp.Module.WFU.Core.Telemetry;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;
using Syrora.OneApp.Module.WFU.Core.UpdateDataCache;
using Syrora.OneApp.Module.WFU.Core.UpdatePackageBuilder;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.WFU.Core.ViewModels;

public sealed class UpdateInProgressViewModel : ReactiveObject, INavigationAware
{
    /// <summary>
    /// Holds the event subscriptions made by SubscribeToEvents, which UnsubscribeFromEvents
    /// disposes and clears.
    /// </summary>
    private readonly List<IDisposable> _internalSubscribers = new();
    private readonly HiData<HiUpdateData> _updateContent;
    private readonly IWfuFlow _wfuFlow;
    private readonly IFirmwareUpdatePackageBuilder _firmwareUpdatePackageBuilder;
    private readonly IProgressTracker<HiUpdateStep> _updateProgressTracker;
    private readonly IWfuManager _wfuManager;
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IAppLogger<UpdateInProgressViewModel> _logger;
    private readonly ITelemetryUpdateInfoObserver _telemetryUpdateInfoObserver;
    private readonly IUpdateSessionCleaner _updateSessionCleaner;
    private readonly IGodzillaUpdateInfoObserver _godzillaUpdateInfoObserver;

    [Reactive] 
    [Range(0, 10)]
    public int RemainingTimeLeft { get; set; }

    public UpdateInProgressViewModel(
        IWfuFlow wfuFlow,
        IFirmwareUpdatePackageBuilder firmwareUpdatePackageBuilder,
        IProgressTracker<HiUpdateStep> updateProgressTracker,
        IWfuManager wfuManager,
        ISessionStateTracker sessionStateTracker,
        IAppLogger<UpdateInProgressViewModel> logger,
        ITelemetryUpdateInfoObserver telemetryUpdateInfoObserver,
        IUpdateSessionCleaner updateSessionCleaner,
        IGodzillaUpdateInfoObserver godzillaUpdateInfoObserver
    )
    {
        _wfuFlow = wfuFlow;
        _firmwareUpdatePackageBuilder = firmwareUpdatePackageBuilder;
        _updateProgressTracker = updateProgressTracker;
        _wfuManager = wfuManager;
        _sessionStateTracker = sessionStateTracker;
        _logger = logger;
        _telemetryUpdateInfoObserver = telemetryUpdateInfoObserver;
        _updateSessionCleaner = updateSessionCleaner;
        // Constructing this view model requires the flow context to already hold update content,
        // otherwise it throws.
        _updateContent = _wfuFlow.Context.UpdateContent ?? throw new NullReferenceException();
        // A side counts as updated only when the content has data for it, and these flags decide
        // which progress properties get tracked.
        IsLeftHiUpdated = _updateContent.Left != null;
        IsRightHiUpdated = _updateContent.Right != null;
        _godzillaUpdateInfoObserver = godzillaUpdateInfoObserver;
    }

    public bool IsLeftHiUpdated { get; }

    [ObservableAsProperty]
    public int LeftUpdateProgress { get; } = 0;

    public bool IsRightHiUpdated { get; }

    [ObservableAsProperty]
    public int RightUpdateProgress { get; } = 0;

    public void OnNavigatedTo()
    {
        RemainingTimeLeft = 10;
        // FromAsync starts the process when subscribed, and the subscription is not kept, so the
        // process continues on its own. Errors are only logged.
        Observable.FromAsync(RunWfuProcessAsync).Subscribe(
            _ => { },
            ex => _logger.Debug($"Update process failed: {ex}")
        );
    }


    private async Task RunWfuProcessAsync()
    {
        // One package is built for each side that has data, and the packages are built in
        // parallel. A build that throws counts as a package that failed to build.
        FirmwareUpdatePackage?[]? fwUpdateData;
        try
        {
            fwUpdateData = await Task.WhenAll(
                _updateContent.ToEnumerable().Select(data =>
                    _firmwareUpdatePackageBuilder.CreateFirmwareUpdatePackageAsync(data)
                )
            );
        }
        catch (Exception ex)
        {
            _logger.Debug($"Update package building failed: {ex}");
            fwUpdateData = null;
        }

        // A build that threw leaves the array null, and a builder result of null fails the check
        // too, so a left package that built and a right one that came back null gives
        // FailedBeforeApply. No observers are subscribed yet at this point.
        if (fwUpdateData is null || Array.Exists(fwUpdateData, data => data is null))
        {
            await NavigateOnFinished(UpdateResult.FailedBeforeApply);
            return;
        }

        // Observers are subscribed only once every package exists, and the finally below releases
        // them on every later path, including the early return after a thrown update.
        SubscribeToEvents();
        try
        {
            UpdateResults updateResults;
            try
            {
                // The null-forgiving operator relies on the check above, which rules out a null
                // array or a null entry.
                updateResults = await TryUpdateHearingInstrumentsAsync(fwUpdateData!);
            }
            catch (Exception ex)
            {
                // The firmware may be partly written, so a thrown update counts as failed during
                // apply on both sides.
                _logger.Debug($"Update failed: {ex}");
                await NavigateOnFinished(UpdateResult.AllFailedDuringApply);
                return;
            }

            // The session is reset only when the update returns results, not when it throws.
            _updateSessionCleaner.ResetUpdateSession(updateResults);
            await NavigateOnUpdateResult(updateResults);
        }
        finally
        {
            UnsubscribeFromEvents();
        }
    }

    private Task NavigateOnUpdateResult(UpdateResults result)
    {
        // Whether the session is binaural decides how the per-side results are merged into one
        // UpdateResult.
        var isBinaural = _sessionStateTracker.CurrentState.IsBinaural();
        return NavigateOnFinished(result.ToUpdateResult(isBinaural));
    }

    private Task NavigateOnFinished(UpdateResult result)
    {
        // The result is stored before navigating so the next screen can read it from the context.
        _wfuFlow.Context.Result = result;
        // The cast lets the nullable-form FailedDuringApply extension be used. The recovery flag
        // is only ever set to true here, never cleared.
        if (((UpdateResult?)result).FailedDuringApply())
        {
            _wfuFlow.Context.IsUpdateRecovery = true;
        }

        return _wfuFlow.GoNextAsync();
    }

    private void SubscribeToEvents()
    {
        // The observer receives the update content before its subscriptions start, so events
        // arrive after it knows what is being updated.
        _telemetryUpdateInfoObserver.UpdateContent(_updateContent);
        _internalSubscribers.Add(_wfuManager.UpdateErrorObservable.Subscribe(_telemetryUpdateInfoObserver));
        _internalSubscribers.Add(_wfuManager.UpdateStatusObservable.Subscribe(_telemetryUpdateInfoObserver));
        _logger.Debug("Hattori observer subscribed to UpdateStatus, UpdateError events");
        _internalSubscribers.Add(_wfuManager.UpdateErrorObservable.Subscribe(_godzillaUpdateInfoObserver));
        _internalSubscribers.Add(_wfuManager.UpdateStatusObservable.Subscribe(_godzillaUpdateInfoObserver));
        _internalSubscribers.Add(_wfuManager.UpdateProgressObservable.Subscribe(_godzillaUpdateInfoObserver));
        _logger.Debug("Godzilla observer subscribed to all events");
    }

    private void UnsubscribeFromEvents()
    {
        _internalSubscribers.ForEach(s => s.Dispose());
        _internalSubscribers.Clear();
    }


    private async Task<UpdateResults> TryUpdateHearingInstrumentsAsync(
        IEnumerable<FirmwareUpdatePackage> updateDataCollection
    )
    {
        // Progress is tracked only for sides that have data, and an untracked side's property
        // stays at 0.
        var leftSubscription = IsLeftHiUpdated
            ? TrackHiAndUpdateProperty(
                Side.Left,
                vm => vm.LeftUpdateProgress
            )
            : null;

        var rightSubscription = IsRightHiUpdated
            ? TrackHiAndUpdateProperty(
                Side.Right,
                vm => vm.RightUpdateProgress
            )
            : null;

        var updateResults = await _wfuManager.UpdateHiAsync(updateDataCollection);
        leftSubscription?.Dispose();
        rightSubscription?.Dispose();
        return updateResults;
    }

    private IDisposable TrackHiAndUpdateProperty(
        Side side,
        Expression<Func<UpdateInProgressViewModel, int>> propertySelector
    )
    {
        // Only update states for this side are kept and reduced to their step, which the progress
        // tracker turns into an integer progress value.
        var progress = _updateProgressTracker.TrackProgress(
            _wfuManager.UpdateStateObservable
                .Where(s => s.Side == side)
                .Select(s => s.Step)
        );
        // Subscription is not deferred, and values are set on the main thread scheduler. Disposing
        // the returned helper stops further updates to the property.
        return progress.ToPropertyEx(this, propertySelector, false, RxApp.MainThreadScheduler);
    }
}
