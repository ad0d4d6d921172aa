/*
 * Backs the page shown when device location is off, letting the user open the system location
 * settings or go back through the injected flow. While the page is visible it listens for the app
 * regaining focus and, once location is on, advances the flow; the subscription lives from
 * OnNavigatedTo to BeforeNavigatedFrom.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Services;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using ReactiveUI;
using Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Location;
using System.Reactive.Linq;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Location.AndroidFlow;

public sealed class LocationEnabledViewModel : ReactiveObject, IContainBackButton, INavigationAware
{
    private readonly IDeviceSettingsLauncher _deviceSettingsLauncher;
    private readonly ILocationFlow _flow;
    private readonly IAppLifetimeEventsSource _lifetimeEventsSource;
    private readonly ILocationInfo _locationInfo;

    private IDisposable _subscription;

    public LocationEnabledViewModel(IAppLifetimeEventsSource lifetimeEventsSource,
        IDeviceSettingsLauncher deviceSettingsLauncher,
        ILocationInfo locationInfo, ILocationFlow flow)
    {
        _locationInfo = locationInfo;
        _flow = flow;
        _lifetimeEventsSource = lifetimeEventsSource;
        _deviceSettingsLauncher = deviceSettingsLauncher;
        GoToSettings = ReactiveCommand.CreateFromTask(GoToTurnAndroidLocationOn);
        GoBackCommand = ReactiveCommand.CreateFromTask(_flow.GoBackAsync);
        // Read once at construction, so the value does not follow later changes.
        GoogleServicesAvailable = _locationInfo.LocationServicesAvailable;
    }

    public ICommand GoBackCommand { get; }

    public ICommand GoToSettings { get; }

    public bool GoogleServicesAvailable { get;  }

    public void OnNavigatedTo()
    {
        // Regaining focus is the cue that the user may be back from settings; both conditions must
        // hold, so regaining focus with location still off does nothing.
        _subscription = _lifetimeEventsSource.FocusGained
            .Where(hasFocus => hasFocus && _locationInfo.LocationEnabled)
            .DoAsync(_ => _flow.GoNextAsync())
            .Subscribe();
    }

    public void BeforeNavigatedFrom()
    {
        _subscription?.Dispose();
        _subscription = null;
    }

    private Task GoToTurnAndroidLocationOn()
    {
        // If location is already on, advance without leaving the app.
        if (_locationInfo.LocationEnabled)
        {
            return _flow.GoNextAsync();
        }

        _deviceSettingsLauncher.OpenGlobalLocationSettingWindow();
        return Task.CompletedTask;
    }
}
