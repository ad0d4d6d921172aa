// Stand-in for the phone's Bluetooth (the Android adapter, its permission and unpairing; no phone here).
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DryIoc;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Permission;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Services;
using Syrora.OneApp.Lib.MobileDevice.Shared.Bluetooth;

namespace PhoneBluetoothStandIn;

/// <summary>
/// A phone whose Bluetooth is on and whose user granted the Bluetooth permission. The state and the
/// permission can be changed (switching Bluetooth off, revoking the permission); unpairing forgets the device.
/// </summary>
public sealed class PhoneBluetooth : IBluetoothAdapter, ITurnOnBluetoothService, IBluetoothPermissionSource, IUnpairService
{
    private readonly BehaviorSubject<bool> _state = new(true);
    private readonly BehaviorSubject<bool> _permission = new(true);
    private readonly HashSet<string> _unpaired = new();

    /// <summary>Registers the phone's Bluetooth services as the app's Android composition does.</summary>
    public static PhoneBluetooth Install(IRegistrator registrator)
    {
        var phone = new PhoneBluetooth();
        registrator.RegisterInstance<IBluetoothAdapter>(phone, IfAlreadyRegistered.Replace);
        registrator.RegisterInstance<ITurnOnBluetoothService>(phone, IfAlreadyRegistered.Replace);
        registrator.RegisterInstance<IBluetoothPermissionSource>(phone, IfAlreadyRegistered.Replace);
        registrator.RegisterInstance<IUnpairService>(phone, IfAlreadyRegistered.Replace);
        return phone;
    }

    public bool? IsActive => _state.Value;

    public IObservable<bool> BluetoothStatesObservable => _state.DistinctUntilChanged();

    public IObservable<bool> PermissionChange => _permission.DistinctUntilChanged();

    public IReadOnlyCollection<string> UnpairedDevices => _unpaired;

    public void SetBluetooth(bool on) => _state.OnNext(on);

    public void SetPermission(bool granted) => _permission.OnNext(granted);

    public void TurnBluetoothOn() => _state.OnNext(true);

    public Task<bool?> IsBluetoothPermissionGranted() => Task.FromResult<bool?>(_permission.Value);

    public Task RequestBluetoothPermission()
    {
        _permission.OnNext(true);
        return Task.CompletedTask;
    }

    public void UnpairDevice(string port) => _unpaired.Add(port);

    public void Dispose()
    {
        _state.Dispose();
        _permission.Dispose();
    }
}
