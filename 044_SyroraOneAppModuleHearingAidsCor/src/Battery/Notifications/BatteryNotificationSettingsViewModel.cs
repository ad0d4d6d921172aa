/*
 * Backs the battery-notification settings screen with a back command, an alert bar and a
 * collection of battery consent toggles built once in the constructor. Which toggle is filtered
 * out depends on the hearing-aid protocol of the selected instruments when the view model is
 * created. Toggles are restarted in three cases: when added to the collection, when the screen is
 * navigated to, and whenever the app returns to the foreground while the screen is shown. They are
 * stopped when navigating away. The foreground subscription exists only between OnNavigatedTo and
 * BeforeNavigatedFrom.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Services;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using Syrora.OneApp.Lib.UI.Core.ViewModels.ToggleConsent;
using Syrora.OneApp.Module.HearingAids.Core.Battery.Notifications.Consents;
using Syrora.OneApp.Module.HearingAids.Core.Navigation;
using ReactiveUI;

namespace Syrora.OneApp.Module.HearingAids.Core.Battery.Notifications;

public sealed class BatteryNotificationSettingsViewModel : OneAppViewModel, IContainBackButton, INotifyPropertyChanged, INavigationAware, IContainAlertBar
{
    private readonly IAppLifetimeEventsSource _lifetimeEventsSource;
    private readonly IDisposable _restartSubscription;
    private bool _disposedValue;
    private IDisposable? _subscription;

    public BatteryNotificationSettingsViewModel(
        IToggleConsentBuilder toggleConsentBuilder,
        IEntryPointNavigationFlow entryPointNavigationFlow,
        IAlertBarViewModelBuilder alertBarViewModelBuilder,
        ISessionStateTracker sessionStateTracker,
        IAppLifetimeEventsSource lifetimeEventsSource)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(entryPointNavigationFlow.GoBack);
        AlertBarViewModel = alertBarViewModelBuilder.Build();

        // The protocol is read once here, so selecting other instruments later does not change the
        // filter. The predicate is false only for a consent of this type. For GATT that is the
        // low-battery toggle, and for any other protocol the ten-percent toggle. This mirrors
        // BatteryNotificationTrigger, which checks TenPercent consent for GATT and LowBattery
        // consent otherwise.
        var consentType = sessionStateTracker.CurrentState.SelectedHearingInstruments.GetHearingAidProtocol() == HearingAidProtocol.GATT ? typeof(LowBatteryNotificationToggleConsent) : typeof(TenPercentBatteryNotificationToggleConsent);

        ConsentToggles = toggleConsentBuilder
            .WithViabilities(Lib.User.Contracts.Consent.Toggle.ToggleViabilities.Battery)
            .WithIsExecutingBlocker(this)
            .WithCustomPredicate(c => c.GetType() != consentType)
            .Build();
        // Restarts each wrapper as it is added to the collection; the returned subscription is
        // disposed in Dispose.
        _restartSubscription = ConsentToggles.ActOnEveryObject(
            onAdd: ctw => ctw.Restart(),
            onRemove: _ => { }
            );
        _lifetimeEventsSource = lifetimeEventsSource;
    }

    public ObservableCollection<ToggleConsentWrapper> ConsentToggles { get; }
    public ICommand GoBackCommand { get; }
    public IAlertBarViewModel AlertBarViewModel { get; }

    public void OnNavigatedTo()
    {
        foreach (var consentToggle in ConsentToggles)
        {
            consentToggle.Restart();
        }

        _subscription = _lifetimeEventsSource.WhenEnterForeground().Subscribe(_ => OnSentToForeground());
    }

    public void BeforeNavigatedFrom()
    {
        foreach (var consentToggle in ConsentToggles)
        {
            consentToggle.Stop();
        }

        // Disposing and clearing the subscription keeps OnSentToForeground from restarting toggles
        // while the screen is not shown.
        _subscription?.Dispose();
        _subscription = null;
    }

    protected override void Dispose(bool disposing)
    {
        // The flag makes the restart subscription be disposed only once, even if Dispose runs
        // repeatedly; the base call still runs every time.
        if (!_disposedValue)
        {
            if (disposing)
            {
                _restartSubscription.Dispose();
            }

            _disposedValue = true;
        }

        base.Dispose(disposing);
    }

    private void OnSentToForeground()
    {
        foreach (var consentToggle in ConsentToggles)
        {
            consentToggle.Restart();
        }
    }
}
