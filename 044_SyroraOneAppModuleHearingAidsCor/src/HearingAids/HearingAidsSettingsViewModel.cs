/*
 * Backs the hearing aids settings screen with navigation commands, consent toggles, an alert bar
 * and a flag that decides whether touch control settings are shown. The constructor wires all of
 * these. OnNavigatedTo starts the status monitor and restarts every consent toggle, and
 * BeforeNavigatedFrom stops both, so these two calls bracket each visit to the screen. The touch
 * control flag combines the support checks of two managers with the activation state of the left
 * and right hearing aids reported by the monitor.
 */
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.ViewModels.ToggleConsent;
using Syrora.OneApp.Module.HearingAids.Core.DoubleTap;
using Syrora.OneApp.Module.HearingAids.Core.HearingAids.Overview;
using Syrora.OneApp.Module.HearingAids.Core.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using Syrora.OneApp.Lib.Configuration.Contracts;

namespace Syrora.OneApp.Module.HearingAids.Core.HearingAids;

public sealed class HearingAidsSettingsViewModel : OneAppViewModel, IContainBackButton, INavigationAware, IContainAlertBar
{
    private readonly IHearingAidsStatusMonitor _hearingAidsStatusMonitor;

    public HearingAidsSettingsViewModel(
        IEntryPointNavigationFlow entryPointNavigationFlow,
        ISessionStateTracker sessionStateTracker,
        IToggleConsentBuilder toggleConsentBuilder,
        IAlertBarViewModelBuilder alertBarViewModelBuilder,
        ILocalFeatureToggles localFeatureToggles,
        IUserInterfaceControlManager userInterfaceControlManager,
        ITapCallControlManager tapCallControlManager,
        IHearingAidsStatusMonitor hearingAidsStatusMonitor)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(entryPointNavigationFlow.GoBack);
        _hearingAidsStatusMonitor = hearingAidsStatusMonitor;

        ConsentToggles = toggleConsentBuilder
            .WithViabilities(Lib.User.Contracts.Consent.Toggle.ToggleViabilities.MyHearingAid)
            .WithIsExecutingBlocker(this)
            .Build();

        // Each toggle added to the collection later is restarted as it arrives, and removals need
        // no action.
        Subscriptions.Add(ConsentToggles.ActOnEveryObject(
            onAdd: ctw => ctw.Restart(),
            onRemove: _ => { }));

        // HasAnyHi is read from the current session state each time the command runs, not when the
        // command is built.
        GoToHearingAidDetailsCommand = ReactiveCommand.CreateFromTask(() => entryPointNavigationFlow.GoToHearingAidDetails(sessionStateTracker.CurrentState.SelectedHearingInstruments.HasAnyHi));
        GoToHearingAidsTapControlSettingsCommand = ReactiveCommand
            .CreateFromTask(entryPointNavigationFlow.GoToHearingAidTapControlSettings);

        // This is true when either side is Activated, for example left Activated and right in any
        // other state. CombineLatest emits only after both sides have reported a state.
        var isAnyHiActivated = hearingAidsStatusMonitor.HearingAidsBindable.Left.WhenAnyValue(x => x.State)
            .CombineLatest(
                hearingAidsStatusMonitor.HearingAidsBindable.Right.WhenAnyValue(x => x.State),
                static (hiStateLeft, hiStateRight) =>
                    hiStateLeft == HiState.Activated || hiStateRight == HiState.Activated);

        // This emits true once if either support check returns true. If both return false,
        // FirstOrDefaultAsync yields false after both tasks complete. The result is then ANDed
        // with the activation stream, so the property stays false until both streams have produced
        // a value.
        Observable
            .Merge(
                userInterfaceControlManager.IsSupported().ToObservable(),
                tapCallControlManager.GetIsSupportedAsync().ToObservable())
            .Where(static x => x)
            .FirstOrDefaultAsync()
            .CombineLatest(isAnyHiActivated, static (functionalitySupported, isAnyHiActivated) =>
                functionalitySupported && isAnyHiActivated)
            .ToPropertyEx(this, vm => vm.IsTouchControlVisible)
            .DisposeWith(Subscriptions);

        if (localFeatureToggles.IsTextBatteryNotificationEnabled)
        {
            // When the feature toggle is off, this command is never created and the property stays
            // null.
            GoToBatteryNotificationSettingsCommand = ReactiveCommand.CreateFromTask(() => entryPointNavigationFlow.GoToBatteryNotificationSettings(sessionStateTracker.CurrentState.SelectedHearingInstruments.HasAnyHi))
                .WithExecutionBlocker(this);
        }

        AlertBarViewModel = alertBarViewModelBuilder.Build();
    }

    public IAlertBarViewModel AlertBarViewModel { get; }

    public ObservableCollection<ToggleConsentWrapper> ConsentToggles { get; }

    [ObservableAsProperty]
    public bool IsTouchControlVisible { get; } = false;

    public ICommand GoBackCommand { get; }

    public ICommand GoToHearingAidDetailsCommand { get; }

    public ICommand GoToBatteryNotificationSettingsCommand { get; }

    public ICommand GoToHearingAidsTapControlSettingsCommand { get; }

    public void OnNavigatedTo()
    {
        _hearingAidsStatusMonitor.StartMonitoring();
        // Restarting here resumes toggles that BeforeNavigatedFrom stopped on the previous visit.
        ConsentToggles.ForEach(c => c.Restart());
    }

    public void BeforeNavigatedFrom()
    {
        _hearingAidsStatusMonitor.StopMonitoring();
        ConsentToggles.ForEach(c => c.Stop());
    }
}
