/*
 * Exposes the Bluetooth permission as a replayed observable and lets callers check or request it.
 * PermissionChange starts with one asynchronous check, then follows each value pushed to the
 * subject by later checks and requests. It passes through WithValue, drops repeated values and
 * replays the latest value to new subscribers. AutoConnect subscribes to the source when the first
 * subscriber arrives.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.MobileDevice.Shared.Permissions;

namespace Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth.Permission;

public sealed class AndroidBluetoothPermissionSource : IBluetoothPermissionSource
{
    private readonly BluetoothNearbyDevicesInfo _bluetoothNearbyDevicesInfo;
    private readonly IPermissionHandler _permissionHandler;
    private readonly Subject<bool?> _permissionChangedSubject = new();

    public AndroidBluetoothPermissionSource(IPermissionHandler permissionHandler, IAppContextProvider appContextProvider)
    {
        this._permissionHandler = permissionHandler;
        this._bluetoothNearbyDevicesInfo = new BluetoothNearbyDevicesInfo(appContextProvider);

        this.PermissionChange = Observable.FromAsync(this.IsBluetoothPermissionGranted)
            // misc. usages of BluetoothPermission obtains the value also and in case of changing permission, the publish here is invoked
            .Concat(this._permissionChangedSubject)
            .WithValue()
            .DistinctUntilChanged()
            .Replay(1)
            .AutoConnect();
    }

    public IObservable<bool> PermissionChange { get; }

    public async Task<bool?> IsBluetoothPermissionGranted()
    {
        var granted = await this._bluetoothNearbyDevicesInfo.IsBluetoothNearbyDevicesPermissionGiven();

        // When requesting the nearby-devices permission is not possible, the permission is
        // reported as granted.
        var value = this._bluetoothNearbyDevicesInfo.IsPossibleToRequestForBluetoothNearbyDevices() ? granted : true;

        // Each check publishes its value, so any caller checking the permission also updates
        // PermissionChange.
        this._permissionChangedSubject.OnNext(value);

        return value;
    }

    public async Task RequestBluetoothPermission()
    {
        var requestStatus = await this._permissionHandler.RequestPermissionAsync<BluetoothSPermission>();

        // Any status other than Granted publishes false.
        this._permissionChangedSubject.OnNext(requestStatus == PermissionStatus.Granted);
    }
}
