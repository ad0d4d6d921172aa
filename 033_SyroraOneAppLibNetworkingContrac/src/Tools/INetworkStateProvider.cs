/*
 * Boolean reachability and radio states, plus an observable that delivers internet-connection
 * changes as bool values.
 */
using System;

namespace Syrora.OneApp.Lib.Networking.Contracts.Tools;

public interface INetworkStateProvider
{
    public bool IsInternetReachable { get; }
    public bool IsWiFiActive { get; }
    public bool IsBluetoothActive { get; }
    public bool IsCellularActive { get; }
    public IObservable<bool> InternetConnectionChanged { get; }

}
