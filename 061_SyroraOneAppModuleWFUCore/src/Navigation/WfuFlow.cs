/*
 * Runs the firmware update flow as a step state machine. StartAsync builds a fresh context and
 * resets the step, and then GoNextAsync and GoBackAsync each match the current step and context to
 * pick the next step and screen. MoveTo logs and records the step before navigating, and all
 * navigation service calls share one tag. Consent runs in a separate flow that calls back into
 * this one. CloseFlow ends a run: it drops the pairing subscription, reports not running, invokes
 * the completion handler and removes the tagged pages.
 */
using System;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.Configuration.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.FunctionComposition;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Contracts;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;
using Syrora.OneApp.Module.Contracts.Wfu;
using Syrora.OneApp.Module.WFU.Core.Consent;
using Syrora.OneApp.Module.WFU.Core.Navigation.Context;
using Syrora.OneApp.Module.WFU.Core.Preconditions;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability;
using Syrora.OneApp.Module.WFU.Core.UpdatePreparation;
using Syrora.OneApp.Module.WFU.Core.ViewModels;

namespace Syrora.OneApp.Module.WFU.Core.Navigation;

internal sealed class WfuFlow(
    INavigationService navigationService,
    IConsentFlow consentFlow,
    IPreconditionController preconditionController,
    IAppMessagingCenter messagingCenter,
    ISessionStateTracker sessionStateTracker,
    INoInternetPopupFacade noInternetFacade,
    IUpdateAvailabilityDataHolder updateAvailabilityDataHolder,
    ILocalFeatureToggles localFeatureToggles,
    IAppLogger<WfuFlow> logger
) : IWfuFlow, IUninterruptibleProcess
{
    /// <summary>
    /// Passed with every navigation call, so CloseFlow can remove the pages registered under it.
    /// </summary>
    private readonly NavigationTag _tag = new("WfuFlow");
    /// <summary>
    /// Starts false; StartAsync pushes true and CloseFlow pushes false, and new IsRunning
    /// subscribers get the latest value at once.
    /// </summary>
    private readonly BehaviorSubject<bool> _isWfuRunning = new(false);
    /// <summary>
    /// The ??= in StartAsync keeps a repeated start from subscribing twice; CloseFlow disposes the
    /// subscription and clears it.
    /// </summary>
    private IDisposable? _closeFlowSubscription;

    /// <summary>
    /// Taken from the start parameter and invoked on close; it may be null when the caller passes
    /// no parameter.
    /// </summary>
    private CompletionHandler? _completionHandler;
    private Step _currentStep;

    public IObservable<bool> IsRunning => _isWfuRunning;

    public WfuFlowContext Context { get; private set; } = new();

    public Task StartAsync(WfuParameter? wfuParameter)
    {
        _isWfuRunning.OnNext(true);
        _closeFlowSubscription ??= SubscribeCloseFlowOnNewPairing();

        // A new context for each start, so update data and results from a previous run don't carry
        // over; recovery is on when any session status reports an unfinished firmware update.
        Context = new WfuFlowContext
        {
            AvailabilityContent = updateAvailabilityDataHolder.GetData(),
            IsUpdateRecovery = sessionStateTracker.CurrentState.AnyStatusIs<FwUpdateUnfinished>(),
            ShouldSkipRecoveryWarning = wfuParameter?.ShouldSkipRecoveryWarning ?? false
        };

        _currentStep = Step.Initial;
        _completionHandler = wfuParameter?.CompletionHandler;

        return GoNextAsync();
    }

    /// <summary>
    /// Guards are tried top to bottom, so for Initial the skip-recovery-warning flag wins over
    /// recovery, and recovery wins over plain availability. With the flag set, the step becomes
    /// UpdateAvailable and GoNextAsync reruns at once, bypassing the uncompleted-update screen. The
    /// Bluetooth, connection and internet checks navigate without MoveTo, so the step stays
    /// UpdateAvailable and the next call repeats every check. Disconnected instruments are let
    /// through in recovery. End steps call GoBackAsync, which has no case for them and so closes
    /// the flow. On PreparationFailed, the default arm throws.
    /// </summary>
    public Task GoNextAsync() =>
        _currentStep switch
        {
            Step.Initial when Context.ShouldSkipRecoveryWarning => MoveTo(Step.UpdateAvailable, GoNextAsync),
            Step.Initial when Context.IsUpdateRecovery => MoveTo(
                Step.UpdateAvailable,
                GoTo<UncompletedUpdateViewModel>
            ),
            Step.Initial when Context.AvailabilityContent.IsUpdateAvailable() && localFeatureToggles.IsWfuBetaWarningAvailable =>
                MoveTo(
                    Step.BetaWarning,
                    GoTo<BetaWarningViewModel>
                ),
            Step.Initial when Context.AvailabilityContent.IsUpdateAvailable() => MoveTo(
                Step.UpdateAvailable,
                GoTo<UpdateAvailableViewModel>
            ),
            Step.Initial => MoveTo(Step.UpdateNotAvailable, GoTo<UpdateNotAvailableViewModel>),
            Step.BetaWarning => MoveTo(Step.UpdateAvailable, GoTo<UpdateAvailableViewModel>),
            Step.UpdateAvailable when BluetoothPermissionMissing() => GoTo<BluetoothPermissionViewModel>(),
            Step.UpdateAvailable when BluetoothOff() => GoTo<TurnBluetoothOnViewModel>(),
            Step.UpdateAvailable when InstrumentsDisconnected() && Context.IsUpdateRecovery is false =>
                GoTo<ConnectHisViewModel>(),
            Step.UpdateAvailable when InternetOff() => noInternetFacade.Start(),
            Step.UpdateAvailable => MoveTo(Step.ConsentCheck, RunConsentAsync),
            Step.ConsentCheck => MoveTo(
                Step.PreparingUpdate,
                GoTo<UpdatePreparationViewModel>
            ),
            Step.PreparingUpdate when Context.UpdateContent is not null => MoveTo(
                Step.BeforeUpdate,
                GoTo<BeforeYouStartViewModel>
            ),
            Step.PreparingUpdate when Context.IsUpdateRecovery => MoveTo(
                Step.UpdateNotPossible,
                GoTo<UpdateNotPossibleViewModel>
            ),
            Step.PreparingUpdate => MoveTo(
                Step.PreparationFailed,
                GoTo<UpdatePreparationFailedViewModel>
            ),
            Step.BeforeUpdate when IsBatteryLow() => MoveTo(
                Step.BatteryCheck,
                GoTo<BatteryLowViewModel>
            ),
            Step.BeforeUpdate => MoveTo(Step.UpdateInProgress, GoTo<UpdateInProgressViewModel>),
            Step.BatteryCheck => MoveTo(
                Step.UpdateInProgress,
                GoTo<UpdateInProgressViewModel>
            ),
            Step.UpdateInProgress when Context.Result == UpdateResult.Success => MoveTo(
                Step.UpdateSucceed,
                GoTo<UpdateSuccessViewModel>
            ),
            Step.UpdateInProgress => MoveTo(
                Step.UpdateFailed,
                GoTo<UpdateFailedViewModel>
            ),
            Step.UpdateFailed => MoveTo(
                Step.BeforeUpdate,
                GoTo<BeforeYouStartViewModel>
            ),
            Step.HiMutedWarning => MoveTo(
                Step.BeforeUpdate,
                () => GoBack()
                    .TapAsync(GoTo<BeforeYouStartViewModel>)
            ),
            Step.UpdateSucceed when localFeatureToggles.IsWfuBetaWarningAvailable =>
                MoveTo(
                    Step.RestartHis,
                    GoTo<RestartHearingAidsViewModel>
                ),
            Step.UpdateSucceed => GoBackAsync(),
            Step.UpdateNotAvailable => GoBackAsync(),
            Step.UpdateNotPossible => GoBackAsync(),
            Step.RestartHis => GoBackAsync(),
            _ => throw new InvalidOperationException($"No navigation path was created for this step {_currentStep}"),
        };

    /// <summary>
    /// Backward moves apply only while no abandon was requested. Once AbandonRequested is set, or
    /// when the step has no matching case (for example Initial, ConsentCheck, UpdateInProgress or
    /// UpdateSucceed), the flow closes.
    /// </summary>
    public Task GoBackAsync()
    {
        var currentStep = _currentStep;

        if (!Context.AbandonRequested)
        {
            switch (currentStep)
            {
                case Step.PreparingUpdate:
                    return MoveTo(Step.UpdateAvailable, GoBack);
                // Pops the page and re-enters BetaWarning, whose forward arm leads back to
                // UpdateAvailable.
                case Step.UpdateAvailable when localFeatureToggles.IsWfuBetaWarningAvailable:
                    return MoveTo(Step.BetaWarning, GoBack);
                // Without the toggle, the step is kept and only the page is popped.
                case Step.UpdateAvailable:
                    return GoBack();
                // In recovery the availability page is the uncompleted-update screen, so back
                // navigation targets that screen instead.
                case Step.PreparationFailed when Context.IsUpdateRecovery:
                    return MoveTo(
                        Step.UpdateAvailable,
                        GoBackTo<UncompletedUpdateViewModel>
                    );
                case Step.PreparationFailed:
                    return MoveTo(
                        Step.UpdateAvailable,
                        GoBackTo<UpdateAvailableViewModel>
                    );
                case Step.BatteryCheck:
                    return MoveTo(
                        Step.BeforeUpdate,
                        GoBack
                    );
                // With ShouldSkipRecoveryWarning set, neither BeforeUpdate case matches and back
                // closes the flow, since that run skipped the availability screen.
                case Step.BeforeUpdate when Context is { IsUpdateRecovery: true, ShouldSkipRecoveryWarning: false }:
                    return MoveTo(
                        Step.UpdateAvailable,
                        GoBackTo<UncompletedUpdateViewModel>
                    );
                case Step.BeforeUpdate when Context is { IsUpdateRecovery: false, ShouldSkipRecoveryWarning: false }:
                    return MoveTo(
                        Step.UpdateAvailable,
                        GoBackTo<UpdateAvailableViewModel>
                    );
                case Step.HiMutedWarning:
                    return MoveTo(
                        Step.UpdateFailed,
                        GoBack
                    );
                // Back from a failure during apply pushes the muted warning instead of leaving.
                // For example, (Succeed, FailedMuted) gives RightFailedDuringApply and shows it. A
                // null or other result falls through and closes the flow.
                case Step.UpdateFailed when Context.Result.FailedDuringApply():
                    return MoveTo(
                        Step.HiMutedWarning,
                        GoTo<HIMutedWarningViewModel>
                    );
            }
        }

        return CloseFlow();
    }

    /// <summary>
    /// Logging runs while _currentStep still holds the old step, so the log shows the old-to-new
    /// transition. The step is set before the action runs, so a nested GoNextAsync sees the new
    /// step.
    /// </summary>
    private Task MoveTo(Step step, Func<Task> action)
    {
        LogProceeding(step);

        _currentStep = step;
        return action();
    }

    private Task GoTo<T>() => navigationService.NavigateToAsync<T>(_tag, true);

    private Task GoBack() => navigationService.GoBackAsync(_tag);
    
    private Task GoBackTo<T>() => navigationService.GoBackToAsync<T>(_tag);

    /// <summary>
    /// Reached from GoBackAsync, from the third consent handler or on a pairing change. Disposing
    /// the subscription first keeps a later pairing change from closing again.
    /// </summary>
    private Task CloseFlow()
    {
        _closeFlowSubscription?.Dispose();
        _closeFlowSubscription = null;

        _isWfuRunning.OnNext(false);

        return _completionHandler.InvokeSuccessHandler()
            .TapAsync(() => navigationService.RemovePagesAsync(_tag));
    }

    private Task RunConsentAsync()
    {
        // The first handler continues from ConsentCheck, the second resets the step to
        // UpdateAvailable without navigating, and the third closes the flow.
        var handlers = new ConsentHandlers(GoNextAsync, () => MoveTo(Step.UpdateAvailable, () => Task.CompletedTask), CloseFlow);
        return consentFlow.StartAsync(handlers, true);
    }

    private bool BluetoothPermissionMissing() => messagingCenter.HasMessageWithId(AppMessageId.NoBluetoothPermission);

    private bool BluetoothOff() => messagingCenter.HasMessageWithId(AppMessageId.BluetoothOff);

    private bool InternetOff() => messagingCenter.HasMessageWithId(AppMessageId.NetworkDisconnected);

    private bool InstrumentsDisconnected() => !sessionStateTracker.CurrentState.AllInstrumentsConnectedOrIncompleteUpdate();

    /// <summary>
    /// Any pairing ID change while subscribed closes the flow.
    /// </summary>
    private IDisposable SubscribeCloseFlowOnNewPairing() =>
        sessionStateTracker.WhenPairingIdChanges()
            .DoAsync(_ => CloseFlow())
            .Subscribe();

    /// <summary>
    /// Writes one multi-line debug entry with the transition and which data the context holds, for
    /// example "from step UpdateAvailable to ConsentCheck".
    /// </summary>
    private void LogProceeding(Step newStep)
    {
        var title = new System.Text.StringBuilder()
            .AppendLine($"Proceeding WFU flow from step {_currentStep} to {newStep}")
            .AppendLine($"Context: IsRecovery: {Context.IsUpdateRecovery}")
            .AppendLine($"Has left availability data: {Context.AvailabilityContent?.LeftUpdateAvailableNetworkData is not null}")
            .AppendLine($"Has right availability data: {Context.AvailabilityContent?.RightUpdateAvailableNetworkData is not null}")
            .AppendLine($"Has left update data: {Context.UpdateContent?.Left is not null}")
            .AppendLine($"Has right update data: {Context.UpdateContent?.Right is not null}")
            .AppendLine($"With update result: {Context.Result}")
            .ToString();

        logger.Debug(title);
    }

    /// <summary>
    /// True when the precondition controller reports any failed check for the current context,
    /// which sends BeforeUpdate to BatteryCheck.
    /// </summary>
    private bool IsBatteryLow()
    {
        var preconditionStatus = preconditionController.CheckPreconditions(Context);
        return preconditionStatus.AnyFailed;
    }

    /// <summary>
    /// _currentStep holds Initial, the first member, until the first start.
    /// </summary>
    private enum Step
    {
        Initial,
        BetaWarning,
        UpdateAvailable,
        UpdateNotAvailable,
        ConsentCheck,
        PreparingUpdate,
        PreparationFailed,
        UpdateNotPossible,
        BeforeUpdate,
        BatteryCheck,
        UpdateInProgress,
        UpdateSucceed,
        UpdateFailed,
        HiMutedWarning,
        RestartHis
    }
}
