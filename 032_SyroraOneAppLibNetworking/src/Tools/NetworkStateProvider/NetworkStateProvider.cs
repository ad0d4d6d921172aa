/*
 * Reports internet reachability and active connection types from the MAUI Connectivity API and
 * exposes reachability changes as a bool stream. Each subscriber to InternetConnectionChanged gets
 * its own ConnectivityChanged handler, receives the current state first, then a freshly read state
 * on every connectivity event, and each value is logged at debug level.
 */
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Networking.Contracts.Tools;
using Microsoft.Maui.Networking;

namespace Syrora.OneApp.Lib.Networking.Tools.NetworkStateProvider;
public sealed class NetworkStateProvider : INetworkStateProvider
{
    public NetworkStateProvider(IAppLogger<NetworkStateProvider> logger)
    {
        // Defer makes StartWith read reachability at subscription time rather than construction;
        // the event handler is detached when the subscription is disposed.
        InternetConnectionChanged = Observable.Defer(() => Observable
            .FromEventPattern<ConnectivityChangedEventArgs>(
                eh => Connectivity.ConnectivityChanged += eh,
                eh => Connectivity.ConnectivityChanged -= eh)
            .Select(_ => IsInternetReachable)
            .StartWith(IsInternetReachable))
            .Do(hasInternet => logger.Debug("Network state changed. Has internet {hasInternet}. NetworkAccess: {Connectivity_NetworkAccess}", new object[] { hasInternet, Connectivity.NetworkAccess }));
    }

    /// <summary>
    /// Only full Internet access counts; constrained or local-only access reports false.
    /// </summary>
    public bool IsInternetReachable => Connectivity.NetworkAccess == NetworkAccess.Internet;

    public IObservable<bool> InternetConnectionChanged { get; }
    public bool IsWiFiActive => Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi);
    public bool IsBluetoothActive => Connectivity.ConnectionProfiles.Contains(ConnectionProfile.Bluetooth);
    public bool IsCellularActive => Connectivity.ConnectionProfiles.Contains(ConnectionProfile.Cellular);
}
