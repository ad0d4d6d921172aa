/*
 * Drives a hearing-aid tap-control settings screen by turning session connection state and each
 * side's user-interface configuration into visibility and values for several double-tap sections.
 * Each section gets its own observable: a shared basic stream, extra gates for the call sections
 * (tap call control supported) and the tinnitus section (a tinnitus program exists), and an extra
 * filter for the tap call control section. BindSection pushes each stream's results into a
 * ReactiveDoubleTapSection. Further subscriptions derive disconnected-device notices, the
 * healthcare-provider notice, the tinnitus volume settings and an automatic exit. All
 * subscriptions are created in the constructor and disposed with Subscriptions.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using Syrora.OneApp.Lib.UI.Core.ViewModels.ToggleConsent;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;
using Syrora.OneApp.Module.HearingAids.Core.DoubleTap;
using Syrora.OneApp.Module.HearingAids.Core.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using UserInterfaceAction = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration.UserInterfaceConfigurationEnums.UserInterfaceAction;
using UserInterfaceCase = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration.UserInterfaceConfigurationEnums.UserInterfaceCase;

namespace Syrora.OneApp.Module.HearingAids.Core.HearingAids;

public sealed partial class HearingAidsTapControlViewModel : OneAppViewModel, IContainBackButton, INavigationAware, IContainAlertBar
{
    private readonly IProgramManager _programManager;
    private readonly IUserInterfaceControlManager _userInterfaceControlManager;
    private readonly ITapCallControlManager _tapCallControlManager;
    private readonly ISessionStateTracker _sessionStateTracker;

    public ICommand GoBackCommand { get; }

    public IAlertBarViewModel AlertBarViewModel { get; }
    public ObservableCollection<ToggleConsentWrapper> TapCallControlConsentToggle { get; }

    /// <summary>
    /// Unlike the other sections, this one also hides a side whose configured value is Undefined,
    /// not only one whose value is Unset.
    /// </summary>
    public ReactiveDoubleTapSection TapCallControlSection { get; } = new();

    public ReactiveDoubleTapSection MainDoubleTapSection { get; } = new();

    public ReactiveDoubleTapSection IncomingCallsDoubleTapSection { get; } = new();

    public ReactiveDoubleTapSection OngoingCallsDoubleTapSection { get; } = new();

    public ReactiveDoubleTapSection StreamingDoubleTapSection { get; } = new();

    public ReactiveDoubleTapSection TinnitusDoubleTapSection { get; } = new();

    public ReactiveDoubleTapSection AuracastDoubleTapSection { get; } = new();

    /// <summary>
    /// VolumeUp holds only until the first configuration arrives; after that a missing
    /// TinnitusVolumeControl entry or a null side yields Unset.
    /// </summary>
    [Reactive]
    public UserInterfaceAction TinnitusVolumeControlSettingLeft { get; set; } = UserInterfaceAction.VolumeUp;

    [Reactive]
    public UserInterfaceAction TinnitusVolumeControlSettingRight { get; set; } = UserInterfaceAction.VolumeUp;

    [Reactive]
    public bool ShowConsultHealthcareProviderNotice { get; set; }

    [Reactive]
    public bool ShowLeftDisconnectedHiDeviceNotice { get; set; }

    [Reactive]
    public bool ShowRightDisconnectedHiDeviceNotice { get; set; }

    [Reactive]
    public bool ShowDisconnectedHiDeviceNotice { get; set; }

    public HearingAidsTapControlViewModel(
        IEntryPointNavigationFlow entryPointNavigationFlow,
        IUserInterfaceControlManager userInterfaceControlManager,
        ITapCallControlManager tapCallControlManager,
        IAlertBarViewModelBuilder alertBarViewModelBuilder,
        IProgramManager programManager,
        IToggleConsentBuilder toggleConsentBuilder,
        ISessionStateTracker sessionStateTracker,
        Syrora.OneApp.Lib.UI.Translations.Contracts.ILocalizer localizer)
    {
        _localizer = localizer;
        _userInterfaceControlManager = userInterfaceControlManager;
        _programManager = programManager;
        _tapCallControlManager = tapCallControlManager;
        _sessionStateTracker = sessionStateTracker;

        // Keeps only the consent entries whose OrderingKey matches the double-tap consent id, so
        // this screen shows just that toggle.
        TapCallControlConsentToggle = toggleConsentBuilder
            .WithCustomPredicate(x => x.OrderingKey == ToggleConsentsOrderingIds.DoubleTapConsentOrderId)
            .WithIsExecutingBlocker(this)
            .Build();
        AlertBarViewModel = alertBarViewModelBuilder.Build();
        // GoBackCommand must exist before SetupAutomaticExitSubscription runs, because that
        // subscription executes it.
        GoBackCommand = ReactiveCommand.CreateFromTask(entryPointNavigationFlow.GoBack);

        SetupAutomaticExitSubscription();
        SetupSectionsSubscriptions();
        SetupTinnitusVolumeControlSettingSubscription();
        SetupHiDeviceNoticeSubscription();
        SetupConsultHcpNoticeSubscription();
    }

    public void OnNavigatedTo()
    {
        // Consent toggles are restarted on every arrival and stopped in BeforeNavigatedFrom, so
        // they run only while the screen is shown.
        TapCallControlConsentToggle.ForEach(c => c.Restart());
    }

    public void BeforeNavigatedFrom()
    {
        TapCallControlConsentToggle.ForEach(c => c.Stop());
    }

    private void SetupSectionsSubscriptions()
    {
        // Treating the sections separately
        BindSection(CreateBasicSectionStream(UserInterfaceCase.MainDoubleTap), MainDoubleTapSection);
        BindSection(CreateBasicSectionStream(UserInterfaceCase.StreamingTapControl), StreamingDoubleTapSection);
        BindSection(CreateBasicSectionStream(UserInterfaceCase.AuraCastTapControl), AuracastDoubleTapSection);

        // Replay().RefCount() lets both call sections share one support query, and the call
        // section subscribed second still receives the stored result. Until that task completes,
        // neither call section emits anything.
        var isTapCallControlSupported = _tapCallControlManager.GetIsSupportedAsync().ToObservable().Replay().RefCount();
        BindSection(CreateCallSectionStream(UserInterfaceCase.IncomingCallAnswering, isTapCallControlSupported),
            IncomingCallsDoubleTapSection);
        BindSection(CreateCallSectionStream(UserInterfaceCase.OngoingCallSoundAdjustments, isTapCallControlSupported),
            OngoingCallsDoubleTapSection);

        BindSection(CreateTinnitusSectionStream(),
            TinnitusDoubleTapSection);
        BindSection(CreateTapCallControlSectionStream(),
            TapCallControlSection);
    }

    /// <summary>
    /// Emits only once both the session tracker and the configuration stream have produced a value,
    /// then again on each change from either. For example, with the left side activated and set to
    /// VolumeUp and the right side not activated, the result is visibility (true, false) with the
    /// right value read from its configuration.
    /// </summary>
    private IObservable<(DoubleTapSectionVisibility sectionVisibility, DoubleTapSectionValues sectionValues)> CreateBasicSectionStream(UserInterfaceCase useCase)
    {
        return _sessionStateTracker
            .CombineLatest(_userInterfaceControlManager.ConfigurationStream,
                (state, configuration) => (state, configuration))
            .Select(x =>
            {
                var sectionVisibility = DefaultVisibilityBehaviour(x.state.LeftConnectionStatus, x.state.RightConnectionStatus);

                if (!sectionVisibility.ShowSection)
                {
                    // Both values are forced to Unset whenever the default visibility reports that
                    // the section is not shown.
                    return (sectionVisibility, new DoubleTapSectionValues(UserInterfaceAction.Unset, UserInterfaceAction.Unset));
                }

                var sectionValues = new DoubleTapSectionValues(
                    GetDoubleTapActionOrDefault(x.configuration?.Left, useCase),
                    GetDoubleTapActionOrDefault(x.configuration?.Right, useCase));

                // A side is visible only when it is activated and its configuration contains this
                // case. A missing entry gives Unset and hides that side.
                var newVisibility = new DoubleTapSectionVisibility(
                    sectionVisibility.ShowLeftSection && sectionValues.LeftValue != UserInterfaceAction.Unset,
                    sectionVisibility.ShowRightSection && sectionValues.RightValue != UserInterfaceAction.Unset);

                return (newVisibility, sectionValues);
            });
    }

    private IObservable<(DoubleTapSectionVisibility sectionVisibility, DoubleTapSectionValues sectionValues)> CreateCallSectionStream(
        UserInterfaceCase useCase,
        IObservable<bool> tapControlSupportedStream)
    {
        // When tap call control is unsupported, both sides are hidden but the values are passed
        // through unchanged. The tuple field named sectionValues holds the whole basic result
        // here.
        return CreateBasicSectionStream(useCase).CombineLatest(tapControlSupportedStream,
                (x, y) => (sectionValues: x, shouldShowSection: y))
            .Select(x => x.shouldShowSection
                ? x.sectionValues
                : (new DoubleTapSectionVisibility(false, false), x.sectionValues.sectionValues));
    }

    private IObservable<(DoubleTapSectionVisibility sectionVisibility, DoubleTapSectionValues sectionValues)> CreateTinnitusSectionStream()
    {
        // The section is shown if any program in the list is flagged as tinnitus.
        // DistinctUntilChanged drops a repeated list only by the list type's own equality.
        var shouldShowSection = _programManager.ProgramListStream
            .DistinctUntilChanged()
            .Select(programs => programs.Any(p => p.IsTinnitus));

        return CreateBasicSectionStream(UserInterfaceCase.TinnitusTapControl)
            .CombineLatest(shouldShowSection,
                (x, y) => (sectionValues: x, shouldShowSection: y))
            .Select(x => x.shouldShowSection
                ? x.sectionValues
                : (new DoubleTapSectionVisibility(false, false), x.sectionValues.sectionValues));
    }

    private IObservable<(DoubleTapSectionVisibility sectionVisibility, DoubleTapSectionValues sectionValues)> CreateTapCallControlSectionStream()
    {
        // Unset sides are already hidden by the basic stream, so this step only adds the Undefined
        // check on top of it.
        return CreateBasicSectionStream(UserInterfaceCase.TapCallControl)
            .Select(x => (
                new DoubleTapSectionVisibility(
                    x.sectionVisibility.ShowLeftSection && x.sectionValues.LeftValue != UserInterfaceAction.Undefined,
                    x.sectionVisibility.ShowRightSection && x.sectionValues.RightValue != UserInterfaceAction.Undefined),
                x.sectionValues));
    }

    private void SetupHiDeviceNoticeSubscription()
    {
        _sessionStateTracker
            .Do(currentState =>
            {
                // A side's notice appears only for a binaural session whose status on that side is
                // not exactly ActivatedStatus. The combined flag is computed after both side flags
                // are set, so it reads their new values.
                ShowLeftDisconnectedHiDeviceNotice =
                    !currentState.LeftConnectionStatus
                        .IsStatusExactly<ActivatedStatus>() && currentState.IsBinaural();
                ShowRightDisconnectedHiDeviceNotice =
                    !currentState.RightConnectionStatus
                        .IsStatusExactly<ActivatedStatus>() && currentState.IsBinaural();
                ShowDisconnectedHiDeviceNotice = ShowLeftDisconnectedHiDeviceNotice || ShowRightDisconnectedHiDeviceNotice;
            }).Subscribe().DisposeWith(Subscriptions);
    }

    private void SetupAutomaticExitSubscription()
    {
        // Each incoming state in which no status is exactly ActivatedStatus executes GoBack again.
        // A repeated disconnected state therefore navigates back repeatedly.
        _sessionStateTracker
            .Where(state => !state.AnyStatusIsExactly(typeof(ActivatedStatus)))
            .Do(_ =>
            {
                GoBackCommand.Execute(null);
            }).Subscribe().DisposeWith(Subscriptions);
    }

    private void SetupConsultHcpNoticeSubscription()
    {
        var connectionStatusStream = _sessionStateTracker.Select(currentState => (currentState.LeftConnectionStatus, currentState.RightConnectionStatus));

        // WhenAnyValue fires with the current Values and again on each assignment made by
        // BindSection. DistinctUntilChanged then skips combinations that equal the previous ones,
        // so the notice is recomputed only on real changes.
        this.WhenAnyValue(x => x.MainDoubleTapSection.Values)
            .CombineLatest(connectionStatusStream, (mainValues, connections) => (MainValues: mainValues, LeftState: connections.LeftConnectionStatus, RightState: connections.RightConnectionStatus))
            .DistinctUntilChanged()
            .Do(x =>
            {
                ShowConsultHealthcareProviderNotice = ShouldShowNotice(x.MainValues, x.LeftState, x.RightState);
            })
            .Subscribe()
            .DisposeWith(Subscriptions);
    }

    private void SetupTinnitusVolumeControlSettingSubscription()
    {
        // This subscribes directly rather than through Do, and both sides are read from the same
        // configuration snapshot.
        _userInterfaceControlManager.ConfigurationStream
            .Subscribe(configuration =>
            {
                TinnitusVolumeControlSettingLeft = GetDoubleTapActionOrDefault(
                    config: configuration?.Left,
                    key: UserInterfaceCase.TinnitusVolumeControl);
                TinnitusVolumeControlSettingRight = GetDoubleTapActionOrDefault(
                    config: configuration?.Right,
                    key: UserInterfaceCase.TinnitusVolumeControl);
            }).DisposeWith(Subscriptions);
    }

    private static UserInterfaceAction GetDoubleTapActionOrDefault(
        ConfigurationData? config,
        UserInterfaceCase key)
    {
        // Returns Unset when the side's configuration is null or has no entry for the key.
        // Otherwise it returns the stored action, which may itself be Unset or Undefined.
        return config is not null && config.ConfigurationItems.TryGetValue(key, out var section)
            ? section.Value
            : UserInterfaceAction.Unset;
    }

    private static bool ShouldShowNotice(
        DoubleTapSectionValues values,
        ConnectionStatus leftState,
        ConnectionStatus rightState)
    {
        // True only when both sides are exactly activated and one side holds a program action
        // while the other holds a volume action. For example, left ProgramUp with right VolumeDown
        // gives true, while VolumeUp on both sides gives false.
        return leftState.IsStatusExactly<ActivatedStatus>()
               && rightState.IsStatusExactly<ActivatedStatus>()
               && ((IsProgramFunction(values.LeftValue) && IsVolumeFunction(values.RightValue))
                   || (IsVolumeFunction(values.LeftValue) && IsProgramFunction(values.RightValue)));
    }

    private static bool IsProgramFunction(UserInterfaceAction action)
    {
        return action is UserInterfaceAction.ProgramUp or UserInterfaceAction.ProgramDown;
    }

    private static bool IsVolumeFunction(UserInterfaceAction action)
    {
        return action is UserInterfaceAction.VolumeUp or UserInterfaceAction.VolumeDown;
    }

    private static DoubleTapSectionVisibility DefaultVisibilityBehaviour(ConnectionStatus leftStatus, ConnectionStatus rightStatus)
    {
        // Any status other than exactly ActivatedStatus hides that side.
        var showLeft = leftStatus.IsStatusExactly<ActivatedStatus>();
        var showRight = rightStatus.IsStatusExactly<ActivatedStatus>();

        return new DoubleTapSectionVisibility(ShowLeftSection: showLeft, ShowRightSection: showRight);
    }

    private void BindSection(
        IObservable<(DoubleTapSectionVisibility sectionVisibility, DoubleTapSectionValues sectionValues)> stream,
        ReactiveDoubleTapSection section)
    {
        stream
            .Subscribe(x =>
            {
                // Visibility is assigned before Values, so a subscriber reacting to Values already
                // sees the matching visibility.
                section.Visibility = x.sectionVisibility;
                section.Values = x.sectionValues;
            }).DisposeWith(Subscriptions);
    }
}
