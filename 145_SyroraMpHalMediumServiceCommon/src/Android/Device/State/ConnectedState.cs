/*
 * Connected state that holds the discovered services, the negotiated MTU and a case-insensitive
 * map of characteristic UUIDs whose notifications are on. Registering or disabling notifications
 * returns a new ConnectedInitializedState that shares this same map object, so both states see
 * each change. Registration caps the map at 15 entries. It removes an entry again when the cap is
 * exceeded or when either executor call fails, so entries added by this class stand for enables
 * that completed. The disconnect methods ask the executor to disconnect and return a new
 * DisconnectedState. The after-error variant passes true and wraps the call in IgnoreExceptions
 * with the logger.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.Exceptions;
using Syrora.MpHal.HearingInstrumentCore.Extensions;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.Device.State
{
    public class ConnectedState : BluetoothLEDeviceState
    {
        /// <summary>
        /// Descriptor that RegisterNotificationAsync writes with the enable value after
        /// SetCharacteristicNotificationAsync succeeds.
        /// </summary>
        private const string CharacteristicConfigurationDescriptorUuid = "00002902-0000-1000-8000-00805F9B34FB";

        private readonly int negotiatedMtu;
        private readonly ILoggerProvider loggerProvider;
        protected ILogger Logger { get; }

        public int NegotiatedMtu => this.negotiatedMtu;

        public IList<BleAbstractions.IGattService> Services { get; }

        /// <summary>
        /// Keys ignore case, so the same UUID in upper or lower case counts once; this class adds
        /// only true values.
        /// </summary>
        public ConcurrentDictionary<string, bool> IsNotificationsEnabled { get; protected set; } =
            new(StringComparer.OrdinalIgnoreCase);

        private readonly int MaxCharacteristicNotifications = 15;

        public ConnectedState(
            IList<BleAbstractions.IGattService> services,
            int negotiatedMtu,
            ILoggerProvider loggerProvider)
        {
            this.Services = services;
            this.negotiatedMtu = negotiatedMtu;
            this.Logger = loggerProvider?.GetLogger(this.GetType().ToString());
            this.loggerProvider = loggerProvider;
        }

        /// <summary>
        /// When the device is already bonded, the executor is not called and a completed task is
        /// returned.
        /// </summary>
        public Task CreateBondAsync(IBluetoothLEOperationExecutor operationExecutor, IBleDevice bleDevice)
        {
            if (bleDevice.IsBonded)
            {
                this.Logger?.Debug(() => $"Device {bleDevice.Address} is already bonded. Not requesting new bonding");
                return Task.FromResult(true);
            }

            return operationExecutor.CreateBondAsync(bleDevice);
        }

        public async Task<DisconnectedState> Disconnect(IBluetoothLEOperationExecutor operationExecutor,
            IBleDevice bleDevice)
        {
            // Passing false here, against true in DisconnectAfterError, is the only difference in
            // the executor call.
            await operationExecutor.DisconnectAsync(bleDevice, false).ConfigureAwait(false);
            return new DisconnectedState();
        }

        /// <summary>
        /// Having received 133 from connection, Disconnect without requesting new.
        /// </summary>
        /// <param name="operationExecutor">The operation executor.</param>
        /// <param name="bleDevice">The device to disconnect.</param>
        /// <returns>No known contract for device state.</returns>
        public async Task<BluetoothLEDeviceState> DisconnectAfterError(IBluetoothLEOperationExecutor operationExecutor,
            IBleDevice bleDevice)
        {
            await operationExecutor.DisconnectAsync(bleDevice, true).IgnoreExceptions(this.Logger).ConfigureAwait(false);
            return new DisconnectedState();
        }

        public override T MatchConnected<T>(
            Func<DisconnectedState, T> whenDisconnected,
            Func<ConnectedState, T> whenConnected)
        {
            return whenConnected(this);
        }

        public override void Match(Action<DisconnectedState> whenDisconnected,
            Action<ConnectedState> whenConnected,
            Action<ConnectedInitializedState> whenConnectedInitialized)
        {
            whenConnected(this);
        }

        public override T Match<T>(
            Func<DisconnectedState, T> whenDisconnected,
            Func<ConnectedState, T> whenConnected,
            Func<ConnectedInitializedState, T> whenConnectedInitialized)
        {
            return whenConnected(this);
        }

        public async Task<ConnectedInitializedState> RegisterNotificationAsync(
            IBluetoothLEOperationExecutor operationExecutor,
            IBleDevice bleDevice,
            string serviceUuid,
            IEnumerable<string> characteristicUuids,
            IBluetoothGattDescriptor gattDescriptor)
        {
            var service = this.Services.FirstOrDefault(s => s.Uuid.Equals(serviceUuid, StringComparison.OrdinalIgnoreCase));
            // Select is lazy, so each characteristic is looked up only when the loop reaches it,
            // after earlier ones have already been enabled.
            var charSelected = characteristicUuids.Select((cUuid) => service.FindCharacteristic(cUuid));
            foreach (var characteristic in charSelected)
            {
                // TryAdd both tests and reserves the UUID; a UUID already in the map, or repeated
                // in characteristicUuids, is skipped without calling the executor.
                if (!this.IsNotificationsEnabled.TryAdd(characteristic.Uuid, true))
                {
                    this.Logger?.Debug(() => $"Notification with UUID {characteristic.Uuid} already enabled, ignoring");
                    continue;
                }

                // Checked after adding, so the 16th entry trips it while 15 are allowed; that
                // entry is removed again before this throws.
                if (this.IsNotificationsEnabled.Count > this.MaxCharacteristicNotifications)
                {
                    this.IsNotificationsEnabled.TryRemove(characteristic.Uuid, out _);
                    this.Logger?.Error($"Notification with UUID {characteristic.Uuid} cannot be enabled. Maximum characteristics notification count ({this.MaxCharacteristicNotifications}) is reached, failing");
                    // Entries added earlier in this same call stay in the map, and their
                    // notifications stay enabled.
                    throw new MaxCharacteristicNotificationException($"Maximum characteristics notification count ({this.MaxCharacteristicNotifications}) is reached");
                }

                try
                {
                    await operationExecutor
                        .SetCharacteristicNotificationAsync(bleDevice, characteristic, true)
                        .ConfigureAwait(false);
                    // Notifications are switched on first, and then the configuration descriptor
                    // is written with the enable value from gattDescriptor.
                    var descriptor = characteristic.GetDescriptor(CharacteristicConfigurationDescriptorUuid);
                    await operationExecutor
                        .WriteDescriptorAsync(bleDevice,
                            descriptor,
                            gattDescriptor.EnableNotificationValue.ToArray())
                        .ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // Rolls back only the current UUID before rethrowing, so a retry can add it
                    // again; as in the cap case, earlier successes remain.
                    this.IsNotificationsEnabled.TryRemove(characteristic.Uuid, out _);
                    throw;
                }
            }

            return new ConnectedInitializedState(this.Services, this.NegotiatedMtu, this.loggerProvider, this.IsNotificationsEnabled);
        }

        public async Task<ConnectedInitializedState> DisableNotificationsAsync(
            IBluetoothLEOperationExecutor operationExecutor,
            IBleDevice bleDevice,
            string serviceUuid,
            IEnumerable<string> characteristicUuids)
        {
            var service = this.Services.FirstOrDefault(s => s.Uuid.Equals(serviceUuid, StringComparison.OrdinalIgnoreCase));
            var charSelected = characteristicUuids.Select((cUuid) => service.FindCharacteristic(cUuid));
            foreach (var characteristic in charSelected)
            {
                // A UUID that is missing or stored as false is skipped without calling the
                // executor.
                if (!this.IsNotificationsEnabled.TryGetValue(characteristic.Uuid, out var isNotificationsEnabled) || !isNotificationsEnabled)
                {
                    this.Logger?.Debug(() => $"Notification with UUID {characteristic.Uuid} already disabled, ignoring");
                    continue;
                }

                await operationExecutor
                    .SetCharacteristicNotificationAsync(bleDevice, characteristic, false)
                    .ConfigureAwait(false);

                // Removal happens only after the executor call succeeds; if the call throws, the
                // UUID stays in the map and the exception propagates.
                this.IsNotificationsEnabled.TryRemove(characteristic.Uuid, out _);
            }

            // An initialized state is returned even when every UUID was skipped or the map is now
            // empty.
            return new ConnectedInitializedState(this.Services, this.NegotiatedMtu, this.loggerProvider, this.IsNotificationsEnabled);
        }
    }
}
