/*
 * Drives a map screen that shows, for each paired hearing-aid side, its last known position,
 * connection state, a street address and signal strength. The constructor reads the pairing cache
 * synchronously to fix which sides are paired, then wires reactive subscriptions into the base
 * Subscriptions collection. Monitor status changes update each side's pin and, through a separate
 * subscription, are reverse-geocoded into address text. Session connection changes and navigation
 * to the screen both reload each side's stored location, while the signal tracker pushes RSSI
 * values for both sides at once.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.Storage.Contracts;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Flows;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.GeoCoding;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Location;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Maps;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.SignalStrength;
using Microsoft.Maui.Devices.Sensors;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids;

public sealed class FindMyHearingAidsViewModel
    : OneAppViewModel, IContainBackButton, INotifyPropertyChanged, IContainAlertBar, INavigationAware
{
    private readonly IFmhaMonitor _fmhaMonitor;
    private readonly IGeoCodingWrapper _geoCodingWrapper;
    private readonly ISignalStrengthTracker _signalStrengthTracker;
    private readonly IFmhaLocalStorage _localStorage;
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IAppLogger<FindMyHearingAidsViewModel> _logger;

    public FindMyHearingAidsViewModel(
        IFmhaMonitor fmhaMonitor,
        IGeoCodingWrapper geoCodingWrapper,
        ISignalStrengthTracker signalStrengthTracker,
        IFmhaLocalStorage localStorage,
        ISessionStateTracker sessionStateTracker,
        IAppLogger<FindMyHearingAidsViewModel> logger,
        IPairingManager pairingManager,
        IUserLocationProvider userLocationProvider,
        IFindMyHearingAidsFlow findMyHearingAidsFlow,
        IAlertBarViewModelBuilder alertBarViewModelBuilder)
    {
        _fmhaMonitor = fmhaMonitor;
        _geoCodingWrapper = geoCodingWrapper;
        _signalStrengthTracker = signalStrengthTracker;
        _localStorage = localStorage;
        _sessionStateTracker = sessionStateTracker;
        _logger = logger;

        // A side is paired when the cached instruments group holds an instrument for it.
        var pairedInstruments = pairingManager.LoadSessionFromCacheAsync().GetAwaiter().GetResult();
        // These flags are set only here, so pairing is fixed for the view model's lifetime; a side
        // paired later is filtered out of every status stream until a new instance is built.
        LeftIsPaired = pairedInstruments.Left != null;
        RightIsPaired = pairedInstruments.Right != null;

        // The map opens on the phone's last tracked location, if it has one.
        var lastKnownLocation = userLocationProvider.LastKnownLocation;
        // With no tracked location, LastKnownLocation stays null until something else sets it.
        if (lastKnownLocation != null)
            SetLastKnownLocation(lastKnownLocation);

        AlertBarViewModel = alertBarViewModelBuilder.Build();
        // Navigation is delegated to the flow; the commands only wrap its tasks.
        GoBackCommand = ReactiveCommand.CreateFromTask(findMyHearingAidsFlow.GoBackAsync);
        ShowLearnMoreCommand = ReactiveCommand.CreateFromTask(findMyHearingAidsFlow.ShowLearnMoreAsync);

        // Subscriptions are created last so the paired flags read by their Where filters are
        // already set if a stream emits at once.
        InitializeSubscriptions();
    }

    [Reactive]
    public bool LeftIsConnected { get; private set; }
    public bool LeftIsPaired { get; }

    [Reactive]
    public HiDetails? LeftHiDetails { get; private set; }

    [Reactive]
    public string? LeftAddress { get; private set; }

    [Reactive]
    public int? LeftRssi { get; private set; }

    [Reactive]
    public bool RightIsConnected { get; private set; }
    public bool RightIsPaired { get; }

    [Reactive]
    public HiDetails? RightHiDetails { get; private set; }

    [Reactive]
    public string? RightAddress { get; private set; }

    [Reactive]
    public int? RightRssi { get; private set; }

    [Reactive]
    public Microsoft.Maui.Devices.Sensors.Location? LastKnownLocation { get; private set; }

    public IAlertBarViewModel AlertBarViewModel { get; }

    public ICommand GoBackCommand { get; }

    public ICommand ShowLearnMoreCommand { get; }

    private async Task SetInitialHisDetailsValues()
    {
        // Right is refreshed before left, one after the other, so a failure on the right side
        // stops the left refresh and reaches the caller's catch.
        await RefreshRightHi();
        await RefreshLeftHi();
    }

    /// <summary>
    /// Builds a pin from the location stored for the side, taking its connection state from the
    /// caller; returns null when nothing is stored, which clears that side's pin. For example,
    /// isConnected true with a stored fix gives a Connected pin at that longitude, latitude and
    /// timestamp.
    /// </summary>
    private async Task<HiDetails?> CalculateInitialHiDetailsValue(
        Side side,
        bool isConnected
    )
    {
        var sideDetails = await _localStorage.GetStoredLocation(side);
        if (sideDetails is null)
            return null;

        return new HiDetails(
            side,
            isConnected ? HAOnMapConnectionState.Connected : HAOnMapConnectionState.Disconnected,
            sideDetails.GeoLocation.Longitude,
            sideDetails.GeoLocation.Latitude,
            sideDetails.Timestamp
        );
    }

    /// <summary>
    /// This is async void, so an exception not caught here would escape with no caller to observe
    /// it; storage or session failures are only logged and the pins keep their previous values.
    /// </summary>
    public async void OnNavigatedTo()
    {
        try
        {
            await SetInitialHisDetailsValues();
        }
        catch (Exception e)
        {
            _logger.Error(e, "FindMyHearingAidsViewModel failed");
        }
    }

    private void InitializeSubscriptions()
    {
        Subscriptions.Add(LeftHaPositionSubscription());
        Subscriptions.Add(RightHaPositionSubscription());
        Subscriptions.Add(SubscribeLeftAddress());
        Subscriptions.Add(SubscribeRightAddress());
        Subscriptions.Add(SignalStrengthSubscription());
        Subscriptions.Add(SubscribeRefreshOnStateChange());
    }

    private IDisposable LeftHaPositionSubscription()
    {
        // The connected flag is taken from the pin's own state so flag and pin cannot disagree
        // after a live update; repeated equal details are dropped before logging.
        return _fmhaMonitor
            .LeftHiStatusChange.Where(_ => LeftIsPaired)
            .DistinctUntilChanged()
            .Do(LogPinChange)
            .Subscribe(details =>
            {
                LeftIsConnected = details.State == HAOnMapConnectionState.Connected;
                LeftHiDetails = details;
            });
    }

    private IDisposable RightHaPositionSubscription()
    {
        return _fmhaMonitor
            .RightHiStatusChange.Where(_ => RightIsPaired)
            .DistinctUntilChanged()
            .Do(LogPinChange)
            .Subscribe(details =>
            {
                RightIsConnected = details.State == HAOnMapConnectionState.Connected;
                RightHiDetails = details;
            });
    }

    private IDisposable SubscribeLeftAddress()
    {
        // This runs apart from the pin subscription and has no DistinctUntilChanged, so every
        // status emission for a paired side triggers a new geocoding request.
        return _fmhaMonitor
            .LeftHiStatusChange.Where(_ => LeftIsPaired)
            .SelectAsync(DecodeAddressAsync)
            .Subscribe(address => LeftAddress = address);
    }

    private IDisposable SubscribeRightAddress()
    {
        return _fmhaMonitor
            .RightHiStatusChange.Where(_ => RightIsPaired)
            .SelectAsync(DecodeAddressAsync)
            .Subscribe(address => RightAddress = address);
    }

    private IDisposable SignalStrengthSubscription()
    {
        // Each update replaces both sides together; either value may be null.
        return _signalStrengthTracker.Subscribe(hiData =>
        {
            LeftRssi = hiData.Left;
            RightRssi = hiData.Right;
        });
    }

    private IDisposable SubscribeRefreshOnStateChange()
    {
        // Each side's stream emits only when its connected or not-connected result flips, so both
        // connecting and disconnecting reload that side's stored pin; Subscribe has no error
        // handler.
        return Observable
            .Merge(
                // CONNECTED
                _sessionStateTracker
                    .Select(status => status.LeftConnectionStatus is ConnectedStatus)
                    .DistinctUntilChanged()
                    .DoAsync(_ => RefreshLeftHi()),
                _sessionStateTracker
                    .Select(status => status.RightConnectionStatus is ConnectedStatus)
                    .DistinctUntilChanged()
                    .DoAsync(_ => RefreshRightHi())
            )
            .Subscribe();
    }

    #region  FMHA_3 - When the user connects the HA device the application must ask to find the HA device, see FMHA_3

    /// <summary>
    ///     Triggered by `ISessionStateTracker` observable
    /// </summary>
    private async Task RefreshRightHi()
    {
        // Connection is read from CurrentState, not from the emitted value, so a refresh uses
        // whatever state holds when it runs.
        RightIsConnected =
            _sessionStateTracker.CurrentState.RightConnectionStatus is ConnectedStatus;
        RightHiDetails = await CalculateInitialHiDetailsValue(Side.Right, RightIsConnected);
    }

    /// <summary>
    ///     Triggered by `ISessionStateTracker` observable
    /// </summary>
    private async Task RefreshLeftHi()
    {
        LeftIsConnected =
            _sessionStateTracker.CurrentState.LeftConnectionStatus is ConnectedStatus;
        LeftHiDetails = await CalculateInitialHiDetailsValue(Side.Left, LeftIsConnected);
    }

    #endregion

    /// <summary>
    /// Returns an empty string, not null, when geocoding finds nothing. Street falls back to
    /// FeatureName and locale to SubAdminArea; for example Thoroughfare "Main St", empty
    /// SubThoroughfare, null Locality and SubAdminArea "County" give "Main St, County".
    /// </summary>
    private async Task<string?> DecodeAddressAsync(HiDetails hiDetails)
    {
        var address = await _geoCodingWrapper.GeoCodePositionAsync(hiDetails.Location);
        if (address == null)
            return string.Empty;

        var street = string.IsNullOrEmpty(address.Thoroughfare)
            ? address.FeatureName
            : $"{address.Thoroughfare} {address.SubThoroughfare}".Trim();
        var locale = string.IsNullOrEmpty(address.Locality)
            ? address.SubAdminArea
            : address.Locality;

        // TrimEnd removes the separator left when locale is empty, so "Main St, " becomes "Main
        // St", and two empty parts give an empty string.
        return $"{street}, {locale}".TrimEnd(',', ' ');
    }

    private void LogPinChange(HiDetails details)
    {
        // Called for each distinct pin update that passes the paired filter, before the properties
        // change.
        _logger.Debug(
            "{Side} pin details update. State: {State} {@Location}",
            details.Side,
            details.State,
            details.Location
        );
    }

    private void SetLastKnownLocation(Microsoft.Maui.Devices.Sensors.Location location)
    {
        // Setting the reactive property notifies bindings, so the map can recenter on the phone's
        // last fix.
        LastKnownLocation = location;
    }
}
