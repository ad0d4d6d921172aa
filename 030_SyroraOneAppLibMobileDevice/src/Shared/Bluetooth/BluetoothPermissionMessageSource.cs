/*
 * Polls the permission source every retry period, one second by default. It emits a
 * NoBluetoothPermissionMessage while permission is missing, then null once permission is granted,
 * which ends the stream.
 */
using System.Reactive.Linq;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Permission;

namespace Syrora.OneApp.Lib.MobileDevice.Shared.Bluetooth;

public sealed class BluetoothPermissionMessageSource : IAppMessageSource<NoBluetoothPermissionMessage>
{
    private readonly IBluetoothPermissionSource _bluetoothPermissionSource;
    private readonly TimeSpan _retryPeriod;

    public BluetoothPermissionMessageSource(
        IBluetoothPermissionSource bluetoothPermissionSource,
        TimeSpan? retryPeriod = null)
    {
        _bluetoothPermissionSource = bluetoothPermissionSource;
        _retryPeriod = retryPeriod ?? TimeSpan.FromSeconds(1);
    }

    public IDisposable Subscribe(IObserver<NoBluetoothPermissionMessage> observer)
    {
        return Observable
            .Interval(_retryPeriod)
            .SelectMany(_ => _bluetoothPermissionSource.IsBluetoothPermissionGranted())
            .TakeUntil(permission => permission is true)
            .DistinctUntilChanged()
            .Select(auth => auth == true ? null : new NoBluetoothPermissionMessage())
            .Subscribe(observer);
    }
}
