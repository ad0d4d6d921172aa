/*
 * Backs the notification settings screen: hearing-fitness consent toggles, a flag for whether
 * hearing fitness is supported, an alert bar, and commands for going back or opening battery
 * notification settings. The toggles restart whenever the screen is shown and whenever the app
 * returns to the foreground while the screen is shown. Leaving the screen stops them and drops the
 * foreground subscription. OnNavigatedTo and BeforeNavigatedFrom are meant to alternate, because
 * OnNavigatedTo replaces the subscription field without disposing an earlier value.
 */
using System;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Services;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using Syrora.OneApp.Lib.UI.Core.ViewModels.ToggleConsent;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;
using Syrora.OneApp.Module.Contracts.HearingAids;
using Syrora.OneApp.Module.Contracts.HearingFitness;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.AboutTheApp.Core.Notifications;

public sealed class NotificationManagementViewModel : OneAppViewModel, IContainBackButton, IContainAlertBar, INavigationAware
{
    private readonly IAppLifetimeEventsSource _lifetimeEventsSource;
    private IDisposable? _lifetimeSubscription;

    public NotificationManagementViewModel(INotificationManagementFlow notificationManagementFlow, IToggleConsentBuilder toggleConsentBuilder, IAppLifetimeEventsSource lifetimeEventsSource, IHearingAidsFacade hearingAidsFacade, ISessionStateTracker sessionStateTracker, IHearingFitnessFacade hearingFitnessFacade, IAlertBarViewModelBuilder alertBarViewModelBuilder)
    {
        // The toggles are built with OnForeground viability and with this view model as their
        // is-executing blocker.
        HearingFitnessConsentToggles = toggleConsentBuilder
                                       .WithViabilities(ToggleViabilities.OnForeground)
                                       .WithIsExecutingBlocker(this)
                                       .Build();

        // Restart is applied to each toggle through ActOnEveryObject, and the second callback does
        // nothing. The returned subscription goes into Subscriptions so it shares the view model's
        // lifetime.
        Subscriptions.Add(HearingFitnessConsentToggles.ActOnEveryObject(ctw => ctw.Restart(), _ => { }));

        _lifetimeEventsSource = lifetimeEventsSource;

        // IsHfSupported mirrors the facade's IsSupported stream through the backing property
        // generated for the ObservableAsProperty attribute.
        hearingFitnessFacade.IsSupported.ToPropertyEx(this, vm => vm.IsHfSupported);

        // Both commands are wrapped with WithExecutionBlocker against this view model, the same
        // object the toggles use as their blocker.
        GoBackCommand = ReactiveCommandExtensions.WithExecutionBlocker(ReactiveCommand.CreateFromTask(notificationManagementFlow.GoBackAsync), this);

        GoToBatteryNotificationSettingsCommand = ReactiveCommandExtensions.WithExecutionBlocker(
            ReactiveCommand.CreateFromTask(() => hearingAidsFacade.GoToBatteryNotificationSettings(sessionStateTracker.CurrentState.SelectedHearingInstruments.HasAnyHi)), this);

        AlertBarViewModel = alertBarViewModelBuilder.Build();
    }

    public IAlertBarViewModel AlertBarViewModel { get; }

    public ObservableCollection<ToggleConsentWrapper> HearingFitnessConsentToggles { get; }
    public ICommand GoToBatteryNotificationSettingsCommand { get; }
    public ICommand GoBackCommand { get; }

    [ObservableAsProperty]
    public bool IsHfSupported { get; }

    public void OnNavigatedTo()
    {
        foreach (ToggleConsentWrapper toggleConsentWrapper in HearingFitnessConsentToggles)
        {
            toggleConsentWrapper.Restart();
        }

        // The subscription is kept so BeforeNavigatedFrom can dispose it; each foreground event
        // restarts every toggle again.
        _lifetimeSubscription = _lifetimeEventsSource.WhenEnterForeground().Subscribe(_ =>
        {
            OnSentToForeground();
        });
    }

    public void BeforeNavigatedFrom()
    {
        foreach (ToggleConsentWrapper toggleConsentWrapper in HearingFitnessConsentToggles)
        {
            toggleConsentWrapper.Stop();
        }

        // Disposing and then clearing the field makes a repeated BeforeNavigatedFrom call a no-op
        // for the subscription.
        _lifetimeSubscription?.Dispose();
        _lifetimeSubscription = null;
    }

    private void OnSentToForeground()
    {
        foreach (ToggleConsentWrapper toggleConsentWrapper in HearingFitnessConsentToggles)
        {
            toggleConsentWrapper.Restart();
        }
    }
}
