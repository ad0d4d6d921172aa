/*
 * Reports a change in the adapter's Bluetooth state. FailOnBluetoothOff uses it to fail commands
 * when the state is not ready.
 */
namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses
{
    public class BluetoothStateChanged : BluetoothResponse
    {
        public BluetoothStateChanged(BluetoothState bluetoothState)
        {
            BluetoothState = bluetoothState;
        }

        public BluetoothState BluetoothState { get; }


        public override string ToString()
        {
            return $"BluetoothStateChanged.  State = {BluetoothState}";
        }
    }
}
