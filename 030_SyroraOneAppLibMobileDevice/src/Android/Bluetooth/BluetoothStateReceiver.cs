/*
 * Broadcast receiver that turns Bluetooth adapter state-change broadcasts into a stream of
 * (current, previous) state pairs. It emits only for the state-changed action and ignores every
 * other intent.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth;

using global::Android.Bluetooth;
using global::Android.Content;
using System.Reactive.Subjects;

internal sealed class BluetoothStateReceiver : BroadcastReceiver
{
    private readonly Subject<(State, State)> _bluetoothStatesSubject = new();

    public IObservable<(State CurrentState, State PreviousState)> BluetoothStatesObservable => _bluetoothStatesSubject;

    public override void OnReceive(Context? context, Intent? intent)
    {
        if (intent?.Action?.Equals(BluetoothAdapter.ActionStateChanged) == true)
        {
            // A missing extra defaults to int.MinValue and is cast to State unchanged, so it
            // arrives as an undefined State value that never equals On.
            var state = intent.GetIntExtra(BluetoothAdapter.ExtraState, int.MinValue);
            var previousState = intent.GetIntExtra(BluetoothAdapter.ExtraPreviousState, int.MinValue);

            int bluetoothAdapterPreviousState = previousState;
            int bluetoothAdapterCurrentState = state;

            _bluetoothStatesSubject.OnNext(((State)bluetoothAdapterCurrentState, (State)bluetoothAdapterPreviousState));
        }
    }
}
