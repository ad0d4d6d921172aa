/*
 * Lets commands through or fails them based on the last known Bluetooth adapter state. While the
 * stored state reports not ready, OnExecuteCommand passes on only dispose and stop-scanning
 * commands and fails every other command. OnResponse keeps the stored state current from
 * BluetoothStateChanged responses and never injects a command of its own.
 */
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;
using Syrora.MpHal.MediumService.Common.Android.Utils;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.CommandResponseFilters
{
    internal class BluetoothStateTracker : ICommandResponseFilter
    {
        /// <summary>
        /// Set by the constructor and replaced only in OnResponse, so the filter sees later state
        /// changes only if those responses reach it.
        /// </summary>
        private BluetoothState bluetoothState;

        public BluetoothStateTracker(BluetoothState bluetoothState)
        {
            this.bluetoothState = bluetoothState;
        }

        public IExecuteAction OnExecuteCommand(IExecuteAction action)
        {
            // Example: a batch of Connect, StopScanning and Dispose while Bluetooth is off yields
            // a new action holding StopScanning and Dispose, while Connect is failed with
            // BluetoothTurnedOff and GattStatus None.
            if (bluetoothState.IsBluetoothNotReady())
            {
                var filteredAction = new ExecuteAction();
                foreach (var command in action.Commands)
                {
                    switch (command)
                    {
                        case DisposeCommand disposeCommand:
                            filteredAction.AddCommandAtHead(disposeCommand);
                            break;
                        case StopScanningCommand stopScanningCommand:
                            filteredAction.AddCommandAtHead(stopScanningCommand);
                            break;
                        default:
                            command.Fail(FailureReason.BluetoothTurnedOff, BluetoothGattStatus.None);
                            break;
                    }
                }

                return filteredAction;
            }

            return action;
        }

        public Alternative<BluetoothCommand> OnResponse(IBluetoothResponse response)
        {
            if (response is BluetoothStateChanged stateChanged)
                bluetoothState = stateChanged.BluetoothState;

            return Alternative.None<BluetoothCommand>();
        }
    }
}
