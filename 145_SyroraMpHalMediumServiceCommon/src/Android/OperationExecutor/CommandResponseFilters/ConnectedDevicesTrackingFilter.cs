/*
 * Keeps a map from each BLE device to its open GATT connection, built from connection-state
 * responses, and uses it to bind connections to outgoing commands. OnResponse adds a device on a
 * Connected event and removes it on Disconnected. On a Bluetooth state change it records the state
 * and, when that state is not ready, closes and drops every connection. Each of these cases raises
 * ConnectionStateChanged synchronously. OnExecuteCommand either attaches the mapped connection to
 * every command that needs one and fails those without one, or, when the head command is a
 * DisposeCommand, puts a forced disconnect in front of it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.MediumService.Common.Android.AndroidAbstractions;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;
using Syrora.MpHal.MediumService.Common.Android.Utils;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.CommandResponseFilters
{
    internal class ConnectedDevicesTrackingFilter : IConnectedDevicesTrackingFilter
    {
        /// <summary>
        /// A concurrent dictionary, so lookups and enumeration can run while responses change the
        /// map; it holds at most one connection per device.
        /// </summary>
        private readonly IDictionary<IBleDevice, IGattConnection> deviceConnectionMap = new ConcurrentDictionary<IBleDevice, IGattConnection>();
        private readonly ILogger logger;
        /// <summary>
        /// The last state seen in a BluetoothStateChanged response, which holds the enum's default
        /// until the first one arrives; it decides which failure reason a command without a
        /// connection gets.
        /// </summary>
        private BluetoothState bluetoothState;

        public ConnectedDevicesTrackingFilter(
            ILoggerProvider loggerProvider)
        {
            logger = loggerProvider?.GetLogger(GetType().ToString());
        }

        /// <inheritdoc/>
        public IExecuteAction OnExecuteCommand(IExecuteAction action)
        {
            // The head command picks the path: a DisposeCommand goes to HandleDispose, anything
            // else to AddConnectionsToCommands, and an empty action is returned as is.
            return action.FirstCommand
                .Match(
                    c => c is DisposeCommand ? HandleDispose(action) : AddConnectionsToCommands(action),
                    () => action
                );
        }

        /// <inheritdoc/>
        public Alternative<BluetoothCommand> OnResponse(IBluetoothResponse response)
        {
            if (response is ConnectionStateChangeResponse connectionResponse)
            {
                BluetoothGattStatus gattStatus = connectionResponse.GattStatus;
                IBleDevice device = connectionResponse.GattConnection.Device;
                logger?.Debug(() => $"[ConnectedDevicesTrackingFilter] Received ConnectionStateChangeResponse event for a device " +
                    $"{device.Address}. Status: {gattStatus}. " +
                    $"Profile state: {connectionResponse.ProfileState}");

                if (connectionResponse.ProfileState == BluetoothProfileState.Connected)
                {
                    // A repeated Connected event for a device that is already tracked keeps the
                    // stored connection and does not store the new one.
                    if (!deviceConnectionMap.ContainsKey(device))
                    {
                        logger?.Debug(() => $"[ConnectedDevicesTrackingFilter] Adding new connection for {device.Address}.");
                        deviceConnectionMap.Add(device, connectionResponse.GattConnection);
                    }
                    else
                    {
                        logger?.Debug(() => $"[ConnectedDevicesTrackingFilter] Received connect event for a device " +
                            $"{device.Address} that is already considered connected. Trying to close previous connection.");
                    }
                }
                else if (connectionResponse.ProfileState == BluetoothProfileState.Disconnected)
                {
                    if (deviceConnectionMap.ContainsKey(device))
                    {
                        logger?.Debug(() => $"[ConnectedDevicesTrackingFilter] Device is disconneced so closing the connection with: {device.Address}.");
                        deviceConnectionMap.Remove(connectionResponse.GattConnection.Device);
                        // When a tracked device drops with no GATT status, it is reported with
                        // AndroidDisconnectWithoutGattStatusError so subscribers see a status;
                        // untracked devices keep None.
                        if (gattStatus == BluetoothGattStatus.None)
                        {
                            gattStatus = BluetoothGattStatus.AndroidDisconnectWithoutGattStatusError;
                        }
                    }
                    else
                    {
                        logger?.Debug(() => $"[ConnectedDevicesTrackingFilter] Received disconnect event for a device " +
                            $"{device.Address} that is already considered disconnected.");
                    }
                }

                // Raised for every connection-state response, including duplicates and profile
                // states other than Connected and Disconnected.
                RaiseConnectionStateChanged(device, gattStatus, connectionResponse.ProfileState);
                string connectedDevices = string.Join(" ", deviceConnectionMap.Select(a => a.Key.Address ?? ""));
                logger?.Debug(() => $"[ConnectedDevicesTrackingFilter] Currently connected devices: " + connectedDevices);
            }
            else if (response is BluetoothStateChanged bluetoothStateChanged)
            {
                logger?.Debug(() => $"[ConnectedDevicesTrackingFilter] Bluetooth state changed received: " +
                    $"{bluetoothStateChanged}");
                bluetoothState = bluetoothStateChanged.BluetoothState;
                // Each tracked connection is closed and reported as Disconnected with Error before
                // the map is emptied, so subscribers hear about every lost device.
                if (bluetoothStateChanged.BluetoothState.IsBluetoothNotReady())
                {
                    foreach (var connection in deviceConnectionMap.Values)
                    {
                        connection.Close();
                        RaiseConnectionStateChanged(connection.Device, BluetoothGattStatus.Error, BluetoothProfileState.Disconnected);
                    }
                    deviceConnectionMap.Clear();
                }

                string connectedDevices = string.Join(" ", deviceConnectionMap.Select(a => a.Key.Address ?? ""));
                logger?.Debug(() => $"[ConnectedDevicesTrackingFilter] Currently connected devices: " + connectedDevices);
            }

            return Alternative.None<BluetoothCommand>();
        }

        private IExecuteAction HandleDispose(IExecuteAction action)
        {
            // Each dispose action gets a disconnect for only one device, whichever the dictionary
            // enumerates first; with no tracked devices the action is returned unchanged.
            var device = deviceConnectionMap.Keys.FirstOrDefault();
            if (device != null)
            {
                // The stored connection is attached here directly because this path never reaches
                // AddConnectionsToCommands.
                var command = new DisconnectCommand(device, forceExecute: true)
                {
                    Connection = deviceConnectionMap[device]
                };
                // The disconnect becomes the new head, ahead of the DisposeCommand.
                action.AddCommandAtHead(command);
            }

            return action;
        }

        private IExecuteAction AddConnectionsToCommands(IExecuteAction action)
        {
            List<BluetoothCommand> commands = new List<BluetoothCommand>();
            // Commands are copied in their stored order, so the head command keeps its place in
            // the new action.
            foreach (BluetoothCommand command in action.Commands)
            {
                if (command.RequiresConnection)
                {
                    if (deviceConnectionMap.TryGetValue(command.Device, out IGattConnection? connection))
                    {
                        command.Connection = connection;
                        commands.Add(command);
                    }
                    else
                    {
                        // A command that needs a connection for an untracked device is failed and
                        // left out of the new action. The reason is BluetoothTurnedOff when the
                        // last recorded state is not ready, otherwise NoConnection.
                        if (bluetoothState.IsBluetoothNotReady())
                        {
                            command.Fail(FailureReason.BluetoothTurnedOff, BluetoothGattStatus.None);
                        }
                        else
                        {
                            command.Fail(FailureReason.NoConnection, BluetoothGattStatus.None);
                        }
                    }
                }
                else
                {
                    commands.Add(command);
                }
            }

            // A new action is returned and the input list is left as it was, although commands
            // kept from it now carry their connections.
            return new ExecuteAction(commands);
        }

        /// <inheritdoc/>
        public event EventHandler<ConnectionStateChangedEventArgs>? ConnectionStateChanged;

        /// <summary>
        /// Invoked synchronously on the thread that delivered the response, unlike the queued
        /// characteristic events.
        /// </summary>
        private void RaiseConnectionStateChanged(IBleDevice device, BluetoothGattStatus status, BluetoothProfileState newState)
        {
            ConnectionStateChanged?.Invoke(this, new ConnectionStateChangedEventArgs(device, status, newState));
        }
    }
}
