/*
 * Prepares firmware update data for the selected hearing instruments as soon as the view model is
 * built, then moves the update flow on. The check calls the preparation worker once per instrument
 * in parallel, passing the flow context's availability content and the token of a shared
 * cancellation source. Results are matched by side. If every side that needs data got it, the pair
 * is stored as the context's update content before the flow advances; otherwise the flow advances
 * without storing it. The cancel command cancels the running check and steps the flow back.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Module.WFU.Core.Navigation;
using Syrora.OneApp.Module.WFU.Core.Navigation.Context;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;
using ReactiveUI;
using HearingInstrumentExtensions = Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HearingInstrumentExtensions;
using SessionStateExtensions = Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.SessionStateExtensions;

namespace Syrora.OneApp.Module.WFU.Core.UpdatePreparation;


public sealed class UpdatePreparationViewModel : ReactiveObject
{
    private readonly IAppLogger<UpdatePreparationViewModel> _logger;
    private readonly IWfuFlow _wfuFlow;
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IUpdatePreparationWorker _preparationWorker;
    private readonly IUpdateAvailabilityTracker _updateAvailabilityTracker;
    /// <summary>
    /// Assigned at the start of the check, then disposed and set to null in its finally block, so
    /// cancelling after the check has finished does nothing.
    /// </summary>
    private CancellationTokenSource? _processCancellation;

    public UpdatePreparationViewModel(ISessionStateTracker sessionStateTracker, IUpdatePreparationWorker preparationWorker, IUpdateAvailabilityTracker updateAvailabilityTracker, IAppLogger<UpdatePreparationViewModel> logger, IWfuFlow wfuFlow)
    {
        _logger = logger;
        _wfuFlow = wfuFlow;
        _sessionStateTracker = sessionStateTracker;
        _preparationWorker = preparationWorker;
        _updateAvailabilityTracker = updateAvailabilityTracker;

        CancelCommand = ReactiveCommand.CreateFromTask(CancelProcess);

        // Subscribing starts the check at once, without waiting. The check catches every exception
        // itself, so the empty Subscribe never receives an error.
        Observable.FromAsync(CheckUpdateAvailability).Subscribe();
    }

    public ICommand CancelCommand { get; }


    private async Task CheckUpdateAvailability()
    {
        try
        {
            _processCancellation = new CancellationTokenSource();
            _logger.LogOperationStarted("Checking update availability state", nameof(CheckUpdateAvailability));
            await ExecuteCheckForUpdateAsync();
            // True only when preparation succeeded and stored update content.
            _logger.LogOperationEnded($"Update availability ended successfully: {_wfuFlow.Context.UpdateContent != null}", nameof(CheckUpdateAvailability));
        }
        catch (Exception exception)
        {
            // Cancellation also ends up here, as an exception thrown after the workers finish, so
            // nothing moves the flow forward.
            _logger.LogOperationFailed(exception, nameof(CheckUpdateAvailability));
        }
        finally
        {
            _processCancellation?.Dispose();
            _processCancellation = null;
        }
    }

    private async Task ExecuteCheckForUpdateAsync()
    {
        var hearingInstruments = _sessionStateTracker.CurrentState.SelectedHearingInstruments.GetHearingInstruments();

        // Each result is a pair of side and prepared data, where the data may be null. The
        // non-null assertion depends on the source being assigned just before this runs.
        var preparationTasks = hearingInstruments.Select(hi => _preparationWorker.PrepareUpdateAsync(hi, _wfuFlow.Context.AvailabilityContent, _processCancellation!.Token)).ToArray();
        var preparationResult = await Task.WhenAll(preparationTasks);

        // Stops here if cancel was pressed while the workers ran, so the flow is not advanced
        // after it has already gone back.
        _processCancellation?.Token.ThrowIfCancellationRequested();

        var left = preparationResult.Find(s => s.Item1 == Side.Left).Item2;
        var right = preparationResult.Find(s => s.Item1 == Side.Right).Item2;
        if (IsPreparationSuccess(left, right))
        {
            // A side can still be null here when it has no instrument or needs no preparation.
            var content = new HiData<HiUpdateData>(left!, right!);
            await ProcessPreparationSucceed(content);
        }
        else
        {
            await ProcessPreparationFailed();
        }
    }

    private bool IsPreparationSuccess(HiUpdateData? leftData, HiUpdateData? rightData)
    {
        var isLeftPreparationSuccess = IsSidePreparationSuccess(Side.Left, leftData);
        var isRightPreparationSuccess = IsSidePreparationSuccess(Side.Right, rightData);
        var success = isLeftPreparationSuccess && isRightPreparationSuccess;

        // The one-sided availability check runs only for a binaural pair where both instruments
        // are outside update state and share a software revision.
        if (success && AreBinauralInstrumentsInSameState())
        {
            var isLeftUpdateAvailable = _wfuFlow.Context.AvailabilityContent?.GetBySide(Side.Left) != null;
            var isRightUpdateAvailable = _wfuFlow.Context.AvailabilityContent?.GetBySide(Side.Right) != null;

            // True when exactly one side has availability. For example, left available and right
            // not gives true, which leads to ResetRight.
            var isCrossed = isLeftUpdateAvailable ^ isRightUpdateAvailable;

            if (isCrossed)
            {
                if (!isLeftUpdateAvailable)
                    _updateAvailabilityTracker.ResetLeft();
                else
                    _updateAvailabilityTracker.ResetRight();

                _logger.Information($"Update available for only one side, stopping preparation. Left: (prepared: {isLeftPreparationSuccess}, available: {isLeftUpdateAvailable}), Right: (prepared: {isRightPreparationSuccess}, available: {isRightUpdateAvailable})");
                _updateAvailabilityTracker.Refresh();
                return false;
            }

        }

        return success;
    }

    /// <summary>
    /// A side passes if it has no instrument, or needs nothing (not in unfinished update state and
    /// no availability), or returned data. For example, a left instrument with availability but
    /// null data fails.
    /// </summary>
    private bool IsSidePreparationSuccess(Side side, HiUpdateData? data)
    {
        var isInstrument = _sessionStateTracker.CurrentState.GetHiBySide(side) != null;
        var prepared = _sessionStateTracker.CurrentState.GetStatusForSide(side) is FwUpdateUnfinished;
        var isAvailable = _wfuFlow.Context.AvailabilityContent.GetBySide(side) != null;
        var isPreparationRequired = prepared || isAvailable;

        return !isInstrument || !isPreparationRequired || data != null;
    }

    private bool AreBinauralInstrumentsInSameState()
    {
        if (!_sessionStateTracker.CurrentState.IsBinaural())
            return false;

        // Instruments already in update state are left out, and exactly two must remain for their
        // revisions to be compared.
        var instruments = _sessionStateTracker.CurrentState.GetInstruments().Where(x => !x.IsInUpdateState()).ToArray();

        if (instruments.Length == 2)
        {
            return instruments.DistinctBy(x => x.FirmwareData.SoftwareRevisionString).Count() == 1;
        }

        return false;
    }

    private Task ProcessPreparationSucceed(HiData<HiUpdateData> content)
    {
        // Set before navigating, so the context holds the content when the next step starts.
        _wfuFlow.Context.UpdateContent = content;
        return _wfuFlow.GoNextAsync();
    }

    private Task ProcessPreparationFailed()
    {
        // Advances without touching UpdateContent.
        return _wfuFlow.GoNextAsync();
    }

    private Task CancelProcess()
    {
        // Cancels before going back, so the running check throws at its cancellation check instead
        // of calling GoNextAsync.
        _processCancellation?.Cancel();
        return _wfuFlow.GoBackAsync();
    }
}
