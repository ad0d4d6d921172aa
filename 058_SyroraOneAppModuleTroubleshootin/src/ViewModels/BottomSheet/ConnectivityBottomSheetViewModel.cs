/*
 * Shows reconnection progress per hearing aid on a bottom sheet by following the session state
 * tracker while the page is visible. Each new state replaces CurrentState, which re-raises every
 * derived flag so the view redraws its spinners and buttons. Closing finishes the troubleshooting
 * run, with the use-one-aid outcome only while that button is shown.
 */
using System;
using System.Windows.Input;
using ReactiveUI;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Troubleshooting.Core.Navigation;

namespace Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.BottomSheet;

/// <summary>
/// The hearing aids' connection while they reconnect, per side: spinners while connecting, OK once all are
/// connected, "use one hearing aid" when of two aids one is connected and the other disconnected (closing then ends
/// the troubleshooting with the use-one outcome).
/// </summary>
public sealed class ConnectivityBottomSheetViewModel : ReactiveObject, INavigationAware
{
    private readonly ISessionStateTracker _sessionStateTracker;
    private IDisposable? _subscription;
    /// <summary>
    /// Seeded from the tracker at construction, so the flags are valid before the page subscribes.
    /// </summary>
    private ISessionState _currentState;

    public ConnectivityBottomSheetViewModel(ITroubleshootingFlow flow, ISessionStateTracker sessionStateTracker)
    {
        _sessionStateTracker = sessionStateTracker;
        _currentState = sessionStateTracker.CurrentState;
        CloseFlowCommand = ReactiveCommand.CreateFromTask(() => ShowUseSingleHearingAidButton
            ? flow.FinishAsync(n => n.OnFinishedWithUse1HaAction)
            : flow.FinishAsync(_ => null));
    }

    public ICommand CloseFlowCommand { get; }

    public ISessionState CurrentState
    {
        get => _currentState;
        private set
        {
            this.RaiseAndSetIfChanged(ref _currentState, value);
            // The flags are computed from the state, so each needs its own change notice. A new
            // flag left out of this list would not update in the view.
            foreach (var name in new[]
                     {
                         nameof(IsBinaural), nameof(LeftConnected), nameof(RightConnected), nameof(ShowLeftSpinner),
                         nameof(ShowRightSpinner), nameof(ShowCenterSpinner), nameof(ShowOkButton),
                         nameof(ShowUseSingleHearingAidButton)
                     })
            {
                this.RaisePropertyChanged(name);
            }
        }
    }

    public bool IsBinaural => CurrentState.IsBinaural();

    public bool LeftConnected => CurrentState.LeftConnectionStatus is ConnectedStatus;

    public bool RightConnected => CurrentState.RightConnectionStatus is ConnectedStatus;

    public bool ShowLeftSpinner => IsBinaural && CurrentState.LeftConnectionStatus is ConnectingStatus;

    /// <summary>
    /// For a single aid, the right spinner also covers the left side. A monaural aid that is
    /// connecting therefore shows one spinner whichever side it is on.
    /// </summary>
    public bool ShowRightSpinner => CurrentState.RightConnectionStatus is ConnectingStatus
                                    || !IsBinaural && CurrentState.LeftConnectionStatus is ConnectingStatus;

    /// <summary>Both aids connecting are shown with one spinner between them.</summary>
    public bool ShowCenterSpinner => IsBinaural
        ? CurrentState.LeftConnectionStatus is ConnectingStatus && CurrentState.RightConnectionStatus is ConnectingStatus
        : CurrentState.AnyStatusIs<ConnectingStatus>();

    /// <summary>
    /// Hidden while anything is connecting or while the use-one button shows. For example, both
    /// aids connected gives OK, but left connected with right disconnected gives the use-one button
    /// instead.
    /// </summary>
    public bool ShowOkButton => !CurrentState.AnyStatusIs<ConnectingStatus>() && !ShowUseSingleHearingAidButton;

    public bool ShowUseSingleHearingAidButton => IsBinaural
        && (LeftConnected && CurrentState.RightConnectionStatus is DisconnectedStatus
            || RightConnected && CurrentState.LeftConnectionStatus is DisconnectedStatus);

    public void OnNavigatedTo()
    {
        // Disposing first keeps a repeated navigation from leaving two subscriptions writing the
        // state.
        _subscription?.Dispose();
        _subscription = _sessionStateTracker.Subscribe(state => CurrentState = state);
    }

    public void BeforeNavigatedFrom()
    {
        _subscription?.Dispose();
        _subscription = null;
    }
}
