/*
 * Reports a connection state change on a GATT connection.
 * EnsureCorrectDeviceAndFailOnConnectionLost turns a Disconnected state into a NoConnection
 * failure.
 */
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses
{
    public class ConnectionStateChangeResponse : BluetoothConnectionResponse
    {
        public ConnectionStateChangeResponse(IGattConnection gattConnection, BluetoothGattStatus gattStatus, BluetoothProfileState profileState)
            : base(gattConnection, gattStatus)
        {
            ProfileState = profileState;
        }

        public BluetoothProfileState ProfileState { get; }
    }
}
