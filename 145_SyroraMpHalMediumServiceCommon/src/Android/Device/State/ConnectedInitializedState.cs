/*
 * Connected state reached after notifications are registered; it carries the shared notification
 * map forward, routes Match to the initialized delegate and adds characteristic writes. Both
 * writes find the service by case-insensitive UUID with Single, which throws when zero or several
 * services match. They then find the characteristic with First, which throws when none matches,
 * and set the characteristic's write type before passing it to the operation executor. A write
 * without response returns the executor's task as is. A write with response turns an
 * OperationExecutionException into an error response that carries the GATT status as a byte.
 */
using Syrora.MpHal.LoggingInterface;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common.Android.Device.State
{
    public class ConnectedInitializedState : ConnectedState
    {
        public ConnectedInitializedState(
            IList<BleAbstractions.IGattService> services,
            int negotiatedMtu,
            ILoggerProvider logger,
            ConcurrentDictionary<string, bool> notificationsEnabled)
            : base(services, negotiatedMtu, logger)
        {
            // Replaces the base class's fresh map with the one passed in, so the state that
            // produced this one and this one share a single dictionary.
            this.IsNotificationsEnabled = notificationsEnabled;
        }

        public override void Match(Action<DisconnectedState> whenDisconnected, Action<ConnectedState> whenConnected, Action<ConnectedInitializedState> whenConnectedInitialized)
        {
            whenConnectedInitialized(this);
        }

        public override T Match<T>(
            Func<DisconnectedState, T> whenDisconnected,
            Func<ConnectedState, T> whenConnected,
            Func<ConnectedInitializedState, T> whenConnectedInitialized)
        {
            return whenConnectedInitialized(this);
        }

        /// <summary>
        /// Write to a characteristic without waiting for response from the server.
        /// </summary>
        /// <param name="operationExecutor">Operation executor.</param>
        /// <param name="bleDevice">BLE device.</param>
        /// <param name="data">Data.</param>
        /// <param name="serviceUuid">Service UUID.</param>
        /// <param name="characteristicUuid">Characteristic UUID.</param>
        /// <returns>A Task.</returns>
        public virtual Task WriteAsync(
            IBluetoothLEOperationExecutor operationExecutor,
            BleAbstractions.IBleDevice bleDevice,
            byte[] data,
            string serviceUuid,
            string characteristicUuid)
        {
            var service = this.Services.Single(s => string.Equals(s.Uuid, serviceUuid, StringComparison.OrdinalIgnoreCase));
            var characteristic = service?.Characteristics.First(c => string.Equals(c.Uuid, characteristicUuid, StringComparison.OrdinalIgnoreCase));

            // Write without response
            characteristic.WriteType = BleAbstractions.BluetoothWriteType.NoResponse;

            // WriteType is set right before each call on the characteristic object taken from
            // Services, because both write methods set their own type on that same object.
            return operationExecutor.WriteCharacteristicAsync(bleDevice, characteristic, data);
        }

        /// <summary>
        /// Write to a characteristic and wait for the response from the server.
        /// </summary>
        /// <param name="operationExecutor">Operation executor.</param>
        /// <param name="bleDevice">BLE device.</param>
        /// <param name="data">Data.</param>
        /// <param name="serviceUuid">Service UUID.</param>
        /// <param name="characteristicUuid">Characteristic UUID.</param>
        /// <returns>A Task.</returns>
        public virtual async Task<AttResponse> WriteWithResponseAsync(
            IBluetoothLEOperationExecutor operationExecutor,
            BleAbstractions.IBleDevice bleDevice,
            byte[] data,
            string serviceUuid,
            string characteristicUuid)
        {
            // Write with response
            var service = this.Services.Single(s => string.Equals(s.Uuid, serviceUuid, StringComparison.OrdinalIgnoreCase));
            var characteristic = service?.Characteristics.First(c => string.Equals(c.Uuid, characteristicUuid, StringComparison.OrdinalIgnoreCase));

            try
            {
                characteristic.WriteType = BleAbstractions.BluetoothWriteType.Default;
                // Only OperationExecutionException becomes an error response; any other exception
                // propagates to the caller.
                await operationExecutor.WriteCharacteristicAsync(bleDevice, characteristic, data).ConfigureAwait(false);
                return AttResponse.Success();
            }
            catch (Exceptions.OperationExecutionException ex)
            {
                this.Logger?.Error($"Write characteristic with uuid: '{characteristic.Uuid}' failed ", ex);
                // The status enum is converted to a byte for the error response.
                return AttResponse.Error((byte)ex.GattStatus);
            }
        }
    }
}
