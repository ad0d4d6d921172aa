/*
 * Reusable pipe steps shared by commands. One closes the chain unless the response is a connection
 * response for the command's device. The other fails the command when Bluetooth reports it is not
 * ready.
 */
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;
using Syrora.MpHal.MediumService.Common.Android.Utils;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages
{
    /// <summary>
    /// Pipe extension methods for PipedStatusWrapper.
    /// </summary>
    internal static class StatusWrapperExtensions
    {
        internal static StatusWrapper EnsureCorrectConnectedDevice(this StatusWrapper statusWrapper, IBluetoothResponse response, IBleDevice device)
        {
            // Responses without a GATT connection, such as bond or Bluetooth state messages, close
            // the chain and so never reach later device-specific handlers.
            return statusWrapper.Ensure(response, r =>
                {
                    if (r is BluetoothConnectionResponse connectionResponse)
                    {
                        // Uses Equals on the connection's device, so device identity follows
                        // IBleDevice's equality.
                        return connectionResponse.GattConnection.Device.Equals(device);
                    }

                    return false;
                }
            );
        }

        internal static StatusWrapper FailOnBluetoothOff(this StatusWrapper statusWrapper, IBluetoothResponse response, Action<FailureReason> fail)
        {
            // Only BluetoothStateChanged is examined here. A not-ready state fails through the
            // callback with BluetoothTurnedOff and counts as matched. Any other state returns
            // NoMatch and lets the pipe continue.
            return statusWrapper.On(response, (BluetoothStateChanged r) =>
            {
                if (r.BluetoothState.IsBluetoothNotReady())
                {
                    fail(FailureReason.BluetoothTurnedOff);
                    return ResponseProcessingStatus.MatchedCommand;
                }
                else
                {
                    return ResponseProcessingStatus.NoMatch;
                }
            });
        }
    }
}
