/*
 * Wraps the platform Bluetooth adapter so callers can read whether Bluetooth is enabled, follow it
 * being switched on and off, and ask the user to enable it. The constructor takes the adapter from
 * the native service provider and builds the enable-request intent once. It also registers a
 * broadcast receiver for adapter state changes on the app context, and each of the receiver's
 * events is mapped to true only when the new state is On. Dispose unregisters and disposes that
 * receiver, so the observable produces no further values afterwards.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth;

using System.Reactive.Linq;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Services;
using Syrora.OneApp.Lib.MobileDevice.Shared.Bluetooth;

// This is a wrapper class implementation for the Android.Bluetooth.BluetoothAdapter
public sealed class AndroidBluetoothAdapter : IBluetoothAdapter, ITurnOnBluetoothService, IDisposable
{
    private global::Android.Bluetooth.BluetoothAdapter? _bluetoothAdapter;
    private readonly BluetoothStateReceiver _bluetoothStateReceiver;
    private readonly INativeServiceProvider _nativeServiceProvider;
    private readonly global::Android.Content.Intent _bluetoothIntent;

    public AndroidBluetoothAdapter(INativeServiceProvider nativeServiceProvider)
    {
        _nativeServiceProvider = nativeServiceProvider;
        _bluetoothAdapter = _nativeServiceProvider.BluetoothAdapter;

        _bluetoothIntent = new global::Android.Content.Intent(global::Android.Bluetooth.BluetoothAdapter.ActionRequestEnable);
        // Android requires NewTask when an activity is started from a non-activity context, which
        // is the case for the app context used in TurnBluetoothOn.
        _bluetoothIntent.SetFlags(global::Android.Content.ActivityFlags.NewTask | global::Android.Content.ActivityFlags.ClearTask);
        _bluetoothStateReceiver = new BluetoothStateReceiver();
        BluetoothStatesObservable = _bluetoothStateReceiver.BluetoothStatesObservable.Select(IsBluetoothActive);

        // When no app context exists here, no receiver is registered and BluetoothStatesObservable
        // never emits.
        _nativeServiceProvider.AppContext?.RegisterReceiver(_bluetoothStateReceiver, new global::Android.Content.IntentFilter(global::Android.Bluetooth.BluetoothAdapter.ActionStateChanged));
    }

    /// <summary>
    /// Null when no adapter was available at construction, and always null after Dispose.
    /// </summary>
    public bool? IsActive => _bluetoothAdapter?.IsEnabled;

    public IObservable<bool> BluetoothStatesObservable { get; }

    public void Dispose()
    {
        _bluetoothAdapter = null;
        _nativeServiceProvider.AppContext?.UnregisterReceiver(_bluetoothStateReceiver);
        _bluetoothStateReceiver.Dispose();
    }

    private bool IsBluetoothActive((global::Android.Bluetooth.State CurrentState, global::Android.Bluetooth.State PreviousState) value)
    {
        // Turning on, turning off and Off all map to false, so subscribers see true only once the
        // adapter is fully on.
        return value.CurrentState == global::Android.Bluetooth.State.On;
    }

    public void TurnBluetoothOn()
    {
        _nativeServiceProvider.AppContext?.StartActivity(_bluetoothIntent);
    }
}
