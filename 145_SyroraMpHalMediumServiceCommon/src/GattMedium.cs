/*
 * Exposes GATT operations over a MediumService by sending most calls through ExecuteAsync.
 * ExecuteAsync locks the port for the connection, finds that connection's controller, checks that
 * it is open and that the port is connected, then casts it to IGattMediumController and runs the
 * operation. Each routed call fails only with MediumException and releases the port lock
 * afterwards. The Notify methods turn reported changes into this class's events, with this
 * instance as sender. Bonding updates and connection checks go straight to MediumService.
 */
using System;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common
{
    public class GattMedium : IGattMedium, IGattMediumNotify
    {
        public MediumService MediumService { get; }

        /// <summary>
        /// Each event starts with an empty handler, so raising it never meets a null delegate, even
        /// when nothing has subscribed.
        /// </summary>
        public event EventHandler<CharacteristicValueChangedEventArgs> CharacteristicValueChanged = (_, _) => { };

        public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged = (_, _) => { };

        public event EventHandler<GattErrorEventArgs> GattErrorOccurred = (_, _) => { };

        public event EventHandler<BleStateChangedEventArgs> BleStateChanged = (_, _) => { };

        public event EventHandler<BleBondingStateChangedEventArgs> BleBondingStateChanged = (_, _) => { };

        public GattMedium(MediumService mediumService)
        {
            MediumService = mediumService;
        }

        /// <summary>
        /// GetMTU is synchronous, so its value is wrapped in a completed task to fit the
        /// Task-returning delegate that ExecuteAsync expects.
        /// </summary>
        public Task<int> GetMtuAsync(string connectionId, string port)
            => this.ExecuteAsync(connectionId, port, (mediumController) => Task.FromResult(GattMediumController(mediumController).GetMTU(port)));

        public Task<int> GetRssiAsync(string connectionId, string port)
            => this.ExecuteAsync(connectionId, port, (mediumController) => GattMediumController(mediumController).GetRssiAsync(port));

        public Task<string[]> GetGattServicesAsync(string connectionId, string port)
            => this.ExecuteAsync(connectionId, port, (mediumController) => GattMediumController(mediumController).GetGattServicesAsync(port));

        public Task<string[]> GetGattCharacteristicsForServiceAsync(string connectionId, string port, string serviceUid)
            => this.ExecuteAsync(connectionId, port, (mediumController) => GattMediumController(mediumController).GetGattCharactericsForServicesAsync(port, serviceUid));

        public Task<byte[]> ReadGattCharacteristicAsync(string connectionId, string port, string serviceUid, string characteristicsUid)
            => this.ExecuteAsync(connectionId, port, async (mediumController) =>
                await GattMediumController(mediumController).ReadGattCharacteristicAsync(port, serviceUid, characteristicsUid).ConfigureAwait(false)
            );

        public Task EnableNotificationAsync(string connectionId, string port, string serviceUid, string characteristicUid)
            => this.ExecuteAsync(connectionId, port, async (mediumController) =>
            {
                await GattMediumController(mediumController).SetNotificationAsync(port, true, serviceUid, characteristicUid).ConfigureAwait(false);
                // ExecuteAsync needs a result type, so operations without a result return true,
                // and the plain Task return type hides that value from callers.
                return true;
            });

        public Task DisableNotificationAsync(string connectionId, string port, string serviceUid, string characteristicUid)
            => this.ExecuteAsync(connectionId, port, async (mediumController) =>
            {
                await GattMediumController(mediumController).SetNotificationAsync(port, false, serviceUid, characteristicUid).ConfigureAwait(false);
                return true;
            });

        public Task<AttResponse> WriteGattCharacteristicAsync(string connectionId, string port, string serviceUid, string characteristicsUid, byte[] data)
            => this.ExecuteAsync(connectionId, port, async (mediumController) => await GattMediumController(mediumController).WriteGattCharacteristicAsync(port, serviceUid, characteristicsUid, data).ConfigureAwait(false));

        public Task WriteGattCharacteristicWithoutResponseAsync(string connectionId, string port, string serviceUuid, string characteristicsUid, byte[] data)
            => this.ExecuteAsync(connectionId, port, async (mediumController) =>
            {
                await GattMediumController(mediumController).WriteGattCharacteristicWithoutResponseAsync(port, serviceUuid, characteristicsUid, data).ConfigureAwait(false);
                return true;
            });

        /// <summary>
        /// Unlike the GATT operations, this method and IsConnectedAsync neither take the port lock
        /// nor check the controller here.
        /// </summary>
        public Task UpdateBondingAsync(string connectionId, string port, BondingOption bondingOption)
            => this.MediumService.UpdateBondingAsync(connectionId, port, bondingOption);

        public void NotifyCharacteristicValueChanged(string connectionId, string port, string serviceUid, string characteristicsUid, byte[] data)
        {
            CharacteristicValueChanged?.Invoke(this, new CharacteristicValueChangedEventArgs(connectionId, port, serviceUid, characteristicsUid, data));
        }

        public void NotifyConnectionStateChanged(string connectionId, string port, ConnectionState newConnectionState)
            => ConnectionStateChanged?.Invoke(this, new ConnectionStateChangedEventArgs(connectionId, port, newConnectionState));

        public void NotifyGattErrorOccurred(string connectionId, string port, int gattStatusCode, string gattErrorDescription, ErrorId errorId, string context)
            => GattErrorOccurred?.Invoke(this, new GattErrorEventArgs(connectionId, port, gattStatusCode, gattErrorDescription, errorId, context));

        public Task<bool> IsConnectedAsync(string connectionId, string port)
            => MediumService.IsConnectedAsync(connectionId, port);

        public void NotifyBleStateChangeConnected(string port, string gapDeviceName)
            => BleStateChanged?.Invoke(this, new BleStateChangedEventArgs(port, gapDeviceName, true));

        public void NotifyBleStateChangeDisconnected(string port, string gapDeviceName)
            => BleStateChanged?.Invoke(this, new BleStateChangedEventArgs(port, gapDeviceName, false));

        public void NotifyBleBondingStateChanged(string port, BluetoothBond bondingState)
            => BleBondingStateChanged?.Invoke(this, new BleBondingStateChangedEventArgs(port, bondingState));


        /// <summary>
        /// Runs func while holding the lock for connectionId and port. A refused lock, a missing
        /// controller or a closed controller gives DiagnosticDeviceNotFound. A controller that
        /// reports the port as unconnected gives DiagnosticDeviceNotConnected. Each of these is
        /// marked not recoverable.
        /// </summary>
        protected async Task<TResult> ExecuteAsync<TResult>(string connectionId, string port, Func<IMediumController, Task<TResult>> func)
        {
            // Stays false until WaitPortAsync grants the lock, so the finally block releases only
            // a lock that was actually taken; if WaitPortAsync throws, nothing is released.
            bool portLocked = false;
            try
            {
                portLocked = await MediumService.WaitPortAsync(connectionId, port).ConfigureAwait(false);
                if (!portLocked)
                {
                    throw new MediumException(ErrorId.DiagnosticDeviceNotFound, recoverable: false, "No media logged in on " + connectionId);
                }

                if (!MediumService.TryGetMediumController(connectionId, out IMediumController? mediumController))
                {
                    throw new MediumException(ErrorId.DiagnosticDeviceNotFound, recoverable: false, "No media logged in on " + connectionId);
                }

                var isOpen = await mediumController.GetIsOpenAsync().ConfigureAwait(false);
                if (!isOpen)
                {
                    throw new MediumException(ErrorId.DiagnosticDeviceNotFound, recoverable: false, "No media logged in on " + connectionId);
                }

                // The port is checked only after the open check, so a closed controller is
                // reported as not found rather than not connected.
                var isConnected = await mediumController.IsConnectedAsync(port).ConfigureAwait(false);
                if (!isConnected)
                {
                    throw new MediumException(ErrorId.DiagnosticDeviceNotConnected, recoverable: false, $"No instrument available on port {port} on {connectionId}");
                }

                return await func(mediumController).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is not MediumException)
            {
                // Every other exception is wrapped as MediumUnknownError, with the original kept
                // as the inner exception. This includes the ArgumentException from
                // GattMediumController and errors thrown by func. MediumExceptions pass through
                // unchanged.
                throw new MediumException(ErrorId.MediumUnknownError, recoverable: false, "Medium error for " + connectionId, ex);
            }
            finally
            {
                if (portLocked)
                {
                    MediumService.ReleasePort(connectionId, port);
                }
            }
        }


        /// <summary>
        /// Returns the controller as IGattMediumController or throws ArgumentException; inside
        /// ExecuteAsync, that exception reaches the caller as a MediumException with
        /// ErrorId.MediumUnknownError.
        /// </summary>
        IGattMediumController GattMediumController(IMediumController controller)
            => controller as IGattMediumController ?? throw new ArgumentException($"The controller is not a IGattMediumController", nameof(controller));
    }
}
