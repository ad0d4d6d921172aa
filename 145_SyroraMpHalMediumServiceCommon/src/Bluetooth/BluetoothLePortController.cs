/*
 * Adapts one Bluetooth LE device to the medium port and GATT controller interfaces. Each call is
 * passed to the device, and its outcome is reported to the medium controller as a controller state
 * keyed by the device's port. The constructor subscribes to the device's notification, connection
 * and GATT error events and re-raises them as port events that carry the port. Dispose removes
 * those subscriptions and disposes the device when it is disposable. The connectionStatus field
 * keeps the last status the device reported, so each connection event can be judged against the
 * one before it. The Connected and LostConnection states come from those events, not from
 * ConnectAsync.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
    using IDisposable = System.IDisposable;

    public class BluetoothLePortController : IMediumPortController, IDisposable, IGattMediumPortController
    {
        /// <summary>
        /// Every port and GATT operation is delegated to this device, and this class disposes it in
        /// Dispose when it implements IDisposable.
        /// </summary>
        private readonly IBluetoothLeDevice device;
        /// <summary>
        /// Receives the controller state changes; every call passes device.Port, so the states are
        /// tracked per port.
        /// </summary>
        private readonly IMediumController mediumControllerBase;
        private bool disposed;

        /// <summary>
        /// Null when no logger provider was given, which is why every logging call uses the
        /// null-conditional operator.
        /// </summary>
        protected ILogger Logger { get; }

        #region IMediumPortController members

        /// <summary>
        /// The empty delegate initializers keep these events non-null, so the handlers below can
        /// call Invoke even when no one has subscribed.
        /// </summary>
        public event EventHandler<CharacteristicValueOnPortChangedEventArgs> CharacteristicValueChanged = delegate { };

        public event EventHandler<ConnectionStateOnPortChangedEventArgs> ConnectionStateChanged = delegate { };

        public event EventHandler<GattErrorOnPortEventArgs> GattErrorOccurred = delegate { };

        #endregion

        /// <summary>
        /// Status of the device (e.g. connected, disconnected, connecting, disconnecting)
        /// </summary>
        private ConnectionStatus connectionStatus = ConnectionStatus.BluetoothDisabled;

        public BluetoothLePortController(ILoggerProvider loggerProvider, IBluetoothLeDevice device, IMediumController mediumControllerBase)
        {
            // A null loggerProvider leaves Logger null rather than throwing.
            Logger = loggerProvider?.GetLogger(GetType().ToString());
            this.device = device;
            this.mediumControllerBase = mediumControllerBase;
            // These three subscriptions must be undone in Dispose(true); otherwise the device
            // keeps this controller reachable and its events keep firing.
            this.device.NotificationReceived += this.DeviceOnNotificationReceived;
            this.device.ConnectionStateChanged += this.DeviceOnConnectionStateChanged;
            this.device.GattErrorOccurred += this.DeviceOnGattErrorOccurred;
        }

        #region IMediumPortController members

        public async Task<bool> ConnectAsync(ConnectOptions connectOptions = default)
        {
            // A failed connect is not thrown to the caller. It is logged, the port is set to
            // CommunicationError, and the method returns false. Success sets no state here; the
            // Connected state arrives through DeviceOnConnectionStateChanged.
            try
            {
                await this.device.ConnectAsync(connectOptions).ConfigureAwait(false);
                return true;
            }
            catch (Exception e)
            {
                Logger?.Warn($"Connect failed: {e.Message}", e);
                await this.mediumControllerBase.SetControllerStateAsync(this.device.Port, ControllerState.CommunicationError).ConfigureAwait(false);
                return false;
            }
        }

        public async Task<bool> DisconnectAsync()
        {
            try
            {
                // The port returns to Initialized only after the device disconnect completes
                // without an exception.
                await this.device.DisconnectAsync().ConfigureAwait(false);
                await this.mediumControllerBase.SetControllerStateAsync(this.device.Port, ControllerState.Initialized).ConfigureAwait(false);
                return true;
            }
            catch (Exception e)
            {
                // A failed disconnect on a device that is no longer ready counts as success: the
                // state is still set to Initialized and the method returns true. Only a failure
                // while the device is still ready yields CommunicationError and false.
                if (this.device.IsReady == false)
                {
                    // Device was already disconnected - nothing to do for us
                    await this.mediumControllerBase.SetControllerStateAsync(this.device.Port, ControllerState.Initialized).ConfigureAwait(false);
                    Logger?.Warn(() => "[BluetoothLEPortController] Device "+device.Port+" is already disconnected");
                    return true;
                }

                Logger?.Error("Disconnect failed", e);
                await this.mediumControllerBase.SetControllerStateAsync(this.device.Port, ControllerState.CommunicationError).ConfigureAwait(false);
                return false;
            }
        }

        /// <summary>
        /// Bond and UnBond create and remove the bond; None and BondingDisabled leave it as it is;
        /// any other value throws rather than being ignored.
        /// </summary>
        public virtual Task UpdateBondingAsync(BondingOption bondingOption)
        {
            // Returns the device's bond task unawaited, so a bonding failure surfaces to whoever
            // awaits the result, not here.
            switch (bondingOption)
            {
                case BondingOption.Bond:
                    return this.device.CreateBondAsync();

                case BondingOption.UnBond:
                    return this.device.RemoveBondAsync();

                case BondingOption.None:
                case BondingOption.BondingDisabled:
                    return Task.CompletedTask;

                default:
                    throw new InvalidOperationException($"Unknown BondingOption {bondingOption}");
            }
        }

        public Task<bool> IsConnectedAsync()
        {
            // The device's IsReady flag is read synchronously and wrapped in a completed task.
            return Task.FromResult(this.device.IsReady);
        }

        public Task<byte[]> ReadDetectInfoAsync(byte[] payload)
        {
            // The returned bytes come from the fitting service's ReadHiidAsync, not from the
            // payload argument.
            return this.device.FittingService.ReadHiidAsync();
        }

        public async Task<byte[]> SendReceiveAsync(byte[] writeData, int readSize)
        {
            try
            {
                // DataTransferBegin is reported only after the exchange returns. A
                // TimeoutException sets CommunicationError and is rethrown. Any other exception
                // propagates and leaves the controller state unchanged.
                byte[] bytes = await this.device.FittingService.SendReceiveAsync(writeData, readSize).ConfigureAwait(false);
                await this.mediumControllerBase.SetControllerStateAsync(this.device.Port, ControllerState.DataTransferBegin).ConfigureAwait(false);
                return bytes;
            }
            catch (TimeoutException te)
            {
                Logger?.Warn("Timeout: No data received", te);
                await this.mediumControllerBase.SetControllerStateAsync(this.device.Port, ControllerState.CommunicationError).ConfigureAwait(false);
                throw;
            }
        }

        #endregion

        #region IGattMediumPortController members

        public Task<IReadOnlyDictionary<string, string>> ReadGattCharacteristicsAsync()
        {
            return this.device.ReadFittingServiceGattCharacteristicsAsync();
        }

        public async Task<byte[]> ReadIdentificationAsync(int readSize)
        {
            // Version information is read first, then status information, as two sequential awaits
            // on the fitting service.
            VersionInformation versionInfo = await this.device.FittingService.GetVersionInformationAsync().ConfigureAwait(false);
            StatusInformation statusInformation = await this.device.FittingService.GetStatusInformationAsync().ConfigureAwait(false);
            // Packs a fixed 7-byte identification in this order: the three protocol and transport
            // versions, the two firmware state values cast to byte, the NVRAM file number, and the
            // firmware version.
            return new[] { versionInfo.FittingProtocolVersion, versionInfo.FittingMessageProtocolVersion, versionInfo.FittingTransportVersion, (byte)statusInformation.FwState0, (byte)statusInformation.FwState1, versionInfo.NvramFileNumber, versionInfo.FwVersion };
        }

        public Task<string[]> GetGattServiceUidsAsync()
        {
            return this.device.GetGattServiceUidsAsync();
        }

        #endregion

        private void DeviceOnNotificationReceived(object sender, NotificationReceivedEventArgs e)
        {
            // Re-raises the device notification with this port's name added, so subscribers can
            // tell ports apart.
            this.CharacteristicValueChanged?.Invoke(this, new CharacteristicValueOnPortChangedEventArgs(this.device.Port, e.ServiceUuid, e.CharacteristicUuid, e.Data));
        }

        private void DeviceOnConnectionStateChanged(object sender, DeviceConnectionStatusChangedEventArgs e)
        {
            // Connected raises Connected, and the error, timeout and disconnected statuses raise
            // Disconnected. Both paths then jump into the shared branch. Connecting, Disconnecting
            // and BluetoothDisabled raise no port event and only run the shared branch. Any value
            // outside these cases throws ArgumentOutOfRangeException.
            switch (e.NewConnectionStatus)
            {
                case ConnectionStatus.Connected:
                    // When connected we analyze previous state.
                    this.RaiseConnectionStateChanged(ConnectionState.Connected);
                    goto case ConnectionStatus.Disconnecting;
                case ConnectionStatus.ConnectionError:
                case ConnectionStatus.ConnectionTimeout:
                case ConnectionStatus.Disconnected:
                    // When disconnected we analyze previous state.
                    this.RaiseConnectionStateChanged(ConnectionState.Disconnected);
                    goto case ConnectionStatus.Disconnecting;
                case ConnectionStatus.Connecting:
                case ConnectionStatus.Disconnecting:
                case ConnectionStatus.BluetoothDisabled:
                    // Do in any case
                    this.Logger?.Debug($"Led pattern: ConnectionStatus transition {this.connectionStatus} -> {e.NewConnectionStatus}, port {this.device.Port}");
                    // The previous status is passed in before connectionStatus is overwritten on
                    // the next line; swapping these two lines would make every transition look
                    // like X to X. The task is not awaited, so this handler returns before the
                    // controller state is updated.
                    TaskUtilities.FireAndForgetSafeAsync(this.DeviceOnConnectionStateChangedAsync(this.connectionStatus, e.NewConnectionStatus, this.device.Port), this.Logger);
                    this.connectionStatus = e.NewConnectionStatus;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("e");
            }
        }
        /// <summary>
        /// <para>Do connection state changed async.</para>
        /// </summary>
        /// <param name="currentConnectionStatus">The current connection status</param>
        /// <param name="newConnectionStatus">The new connection status</param>
        /// <param name="port">The port</param>
        /// <returns>An async Task.</returns>
        private async Task DeviceOnConnectionStateChangedAsync(ConnectionStatus currentConnectionStatus, ConnectionStatus newConnectionStatus, string port)
        {
            // Only two transitions change the controller state. Connected to Disconnected gives
            // LostConnection, and any transition to Connected gives Connected. For example,
            // Connected to ConnectionError or to ConnectionTimeout sets no state here.
            if (currentConnectionStatus == ConnectionStatus.Connected && newConnectionStatus == ConnectionStatus.Disconnected)
            {
                await this.mediumControllerBase.SetControllerStateAsync(port, ControllerState.LostConnection).ConfigureAwait(false);
            }
            else if (newConnectionStatus == ConnectionStatus.Connected)
            {
                await this.mediumControllerBase.SetControllerStateAsync(port, ControllerState.Connected).ConfigureAwait(false);
            }
        }

        private void DeviceOnGattErrorOccurred(object sender, DeviceGattErrorEventArgs e)
        {
            // Forwards the GATT status code, description, error id and context unchanged, adding
            // only the port.
            this.GattErrorOccurred.Invoke(this, new GattErrorOnPortEventArgs(this.device.Port, e.GattStatusCode, e.GattErrorDescription, e.ErrorId, e.Context));
        }

        private void RaiseConnectionStateChanged(ConnectionState newConnectionState)
        {
            this.Logger?.Debug(() => $"Connection State changed to: {newConnectionState} on port: {this.device.Port}");
            // Invoke is called without a null check; this relies on the empty delegate the event
            // is initialized with.
            this.ConnectionStateChanged.Invoke(this, new ConnectionStateOnPortChangedEventArgs(this.device.Port, newConnectionState));
        }

        public int GetMTU()
        {
            // Returns the device's current Mtu value without any async round trip.
            return device.Mtu;
        }

        public Task<int> GetRssiAsync()
        {
            return device.GetRssiAsync();
        }

        public Task<string[]> GetGattServicesAsync()
        {
            // Makes the same device call as GetGattServiceUidsAsync.
            return device.GetGattServiceUidsAsync();
        }

        public Task<string[]> GetGattCharacteristicsForServicesAsync(string serviceUuid)
        {
            return device.GetGattCharacteristicsForServiceAsync(serviceUuid);
        }

        public Task<byte[]> ReadGattCharacteristicAsync(string serviceUuid, string characteristicsUid)
        {
            return device.ReadCharacteristicValueAsync(serviceUuid, characteristicsUid);
        }

        public Task SetNotificationAsync(bool enable, string serviceUuid, params string[] characteristicsUids)
        {
            // The characteristic UUIDs are passed to the device together, as one call for the
            // given service.
            return device.SetNotificationsAsync(enable, serviceUuid, characteristicsUids);
        }

        public Task<AttResponse> WriteGattCharacteristicAsync(string serviceUuid, string characteristicsUid, byte[] data)
        {
            // Uses the device's write-with-response path and returns its ATT response, unlike the
            // write without response below.
            return device.WriteWithResponseAsync(serviceUuid, characteristicsUid, data);
        }

        public async Task WriteGattCharacteristicWithoutResponseAsync(string serviceUuid, string characteristicsUid, byte[] data)
        {
            // Writes of up to 3 bytes go straight to the device. A 4-byte write first sets
            // DataTransferBegin and then writes, so the state change is already in place before
            // the data reaches the device.
            int UpperLimitSmallPacket = 3; // Artifically defined size of data with expected immediate negotiation response => HIID

            // If packets are large it could result in medium service perceiving a communication error when there is a race condition between 
            // data being sendt between app and medium service and getting a response from the BLE MSG device - HIID
            if (data.Length > UpperLimitSmallPacket)
            {
                await this.mediumControllerBase.SetControllerStateAsync(this.device.Port, ControllerState.DataTransferBegin).ConfigureAwait(false);
            }

            await device.WriteAsync(serviceUuid, characteristicsUid, data).ConfigureAwait(false);
        }


        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing. When disposing is false, the event subscriptions and the
            // device are left alone and only the flag is set.
            if (this.disposed) return;

            if (disposing)
            {
                this.device.NotificationReceived -= this.DeviceOnNotificationReceived;
                this.device.ConnectionStateChanged -= this.DeviceOnConnectionStateChanged;
                this.device.GattErrorOccurred -= this.DeviceOnGattErrorOccurred;

                (device as IDisposable)?.Dispose();
            }

            this.disposed = true;
        }

        public void Dispose()
        {
            // Cleanup runs through Dispose(true), and finalization is suppressed so it does not
            // run a second time.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
