using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;
using Nibelung.CPD.Device;
using Nibelung.CPD.Exceptions;
using Nibelung.CPD.GATT;
using Nibelung.Domain;
using ReSound.Nibelung.Core.Domain;
using ReSound.Nibelung.SMP.Exceptions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl
{
    /// <summary>
    /// Adapts the library's IBleDevice to IBleDeviceWrapper and owns it, disposing it together with
    /// this wrapper. It also turns a USB unplug into a disconnect notification.
    /// </summary>
    internal class BleDeviceNativeCPD1Impl : IBleDeviceWrapper, IDisposable
    {
        #region Fields

        private readonly IBleDevice nativeBleDevice;
        private readonly ILogger logger;

        /// <summary>
        /// The same 10–20 ms interval range is used both for connecting and for later parameter
        /// updates.
        /// </summary>
        private const int MinConnectionIntervalMs = 10;
        private const int MaxConnectionIntervalMs = 20;

        private static readonly object connectLock = new object();

        #endregion

        #region Events, Properties

        private object syncObject = new object();

        public BleDeviceNativeCPD1Impl(IBleDevice bleDevice, ILoggerProvider loggerProvider)
        {
            nativeBleDevice = bleDevice ?? throw new ArgumentNullException(paramName: nameof(bleDevice));
            logger = loggerProvider.GetLogger(this.GetType().ToString());

            // Subscribed for the whole lifetime of this wrapper and removed again in Dispose.
            nativeBleDevice.CpDevice.OnUSBDisconnect += OnUSBDisconnectEventHandler;
        }

        public bool IsBondingEstablished => nativeBleDevice.SecurityManager.IsEncrypted;

        public string Address => nativeBleDevice.Address;
        /// <summary>
        /// ActualAddress must be an AddressWithoutType or null. Null yields a null string, and any
        /// other type makes the cast throw InvalidCastException.
        /// </summary>
        public string ActualAddress => ((AddressWithoutType)(nativeBleDevice.ActualAddress))?.AddressBytesAsString();
        
        
        public string DeviceName => nativeBleDevice.DeviceName;
        public bool IsConnected => nativeBleDevice.IsConnected;

        public Task<int> GetRssiAsync()
        {
            // RSSI is read synchronously and handed back as an already completed task.
            return Task.FromResult(nativeBleDevice.RSSI);
        }

        #endregion Events, Properties

        #region Event Handling

        private event EventHandler<DisconnectEventArgsWrapper> onDisconnectInternal;

        /// <summary>
        /// Do not attach too quickly since it will open registration of event on device
        /// </summary>
        public event EventHandler<DisconnectEventArgsWrapper> OnDisconnect
        {
            add
            {
                lock (syncObject)
                {
                    // The native handler is attached only for the first subscriber and removed
                    // with the last one, so there is never more than one native subscription. The
                    // lock keeps the null check and the add atomic against a concurrent remove.
                    var empty = onDisconnectInternal == null;
                    onDisconnectInternal += value;
                    if (empty)
                        nativeBleDevice.OnDisconnect += NativeBleDevice_OnDisconnectImpl;
                }
            }
            remove
            {
                lock (syncObject)
                {
                    onDisconnectInternal -= value;
                    if (onDisconnectInternal == null)
                        nativeBleDevice.OnDisconnect -= NativeBleDevice_OnDisconnectImpl;
                }
            }
        }


        private void OnUSBDisconnectEventHandler(object sender, USBDisconnectEventArgs args)
        {
            /* Handling this event will call the existing Disconnect event. This is done in order to trigger the UserSession
               when a device disconnects from the PC */

            /* When a hearing aid is paired and connected and USB from PC is removed, we fake a disconnect from hearing aid so the app can clean up.
               This is needed by e.g. Tinnitus, since the session must be ended so the user can disconnect after a session has been performed. 
               Without this fix, the user must connect the HA/RC to the same computer in order to be able to disconnect and connect a different HA/RC. */

            if (nativeBleDevice.IsConnected)
            {
                nativeBleDevice.Disconnect();

                // The synthesized disconnect uses reason 0 and goes straight to the subscribers.
                // Nothing is raised when the device was not connected at unplug time.
                NativeBleDevice_OnDisconnectImpl(sender, new DisconnectEventArgs(reason: 0x00, reasonText: "USB disconnect event", deviceAddress: ActualAddress));
            }
        }

        /// <summary>
        /// Only Reason and ReasonText are passed on; the device address is not. With no subscribers
        /// nothing happens.
        /// </summary>
        private void NativeBleDevice_OnDisconnectImpl(object sender, Nibelung.CPD.Device.DisconnectEventArgs e)
        {
            // Wrap args
            onDisconnectInternal?.Invoke(sender, new DisconnectEventArgsWrapper(e.Reason, e.ReasonText));
        }
        #endregion Event Handling

        #region Methods

        /// <summary>
        /// Runs one blocking connect attempt; retries and exception wrapping are handled by
        /// ConnectAsync.
        /// </summary>
        private Task InnerConnect(ushort latency, bool highPriority, ushort connectingSupervisionTimeoutInMilliseconds)
        {
            return Task.Run(action: () =>
            {
                // The lock is static, so Connect is serialized across every instance in the
                // process and only one device connects at a time. Task.Run keeps the blocking
                // native call off the caller's thread.
                lock (connectLock)
                {
                    // This call blocks till the connection is up and ready
                    nativeBleDevice.Connect(minConnectionIntervalInMilliseconds: MinConnectionIntervalMs,
                                            maxConnectionIntervalInMilliseconds: MaxConnectionIntervalMs,
                                            latency: latency,
                                            highPriority: highPriority,
                                            connectingSupervisionTimeoutInMilliseconds: connectingSupervisionTimeoutInMilliseconds);
                }
            });
        }

        public async Task ConnectAsync(ushort latency, bool highPriority, ushort connectingSupervisionTimeoutInMilliseconds)
        {
            const int maxAttempts = 3; // 3 attempts = initial attempt PLUS 2 retries
            var attemptCount = 0;
            while (attemptCount < maxAttempts)
            {
                try
                {
                    await InnerConnect(latency, highPriority, connectingSupervisionTimeoutInMilliseconds).ConfigureAwait(continueOnCapturedContext: false);
                    break; // successfully connected, break out of the loop
                }
                catch (CPDTimeoutException ex)
                {
                    throw new WrappedCPDTimeoutException(message: ex.Message, innerException: ex);
                }
                catch (ConnectException ex)
                {
                    throw new WrappedConnectException(message: ex.Message, innerException: ex);
                }
                catch (AlreadyConnectedException ex)
                {
                    throw new WrappedAlreadyConnectedException(message: ex.Message, innerException: ex);
                }
                catch (UsbNotConnectedException ex)
                {
                    throw new WrappedUsbNotConnectedException(message: ex.Message, innerException: ex);
                }
                catch (CPDException ex)
                {
                    /***** This clause treats exception with smp error TransactionCollisionLmpError, retry upto 3 times.
                     * 
                     *  The Exception below does not happen on the Noahlink run by the Windows service 
                     *  because we have prevented the conflicting multiple usage when client side 
                     *  and windows machine are both wanting to access/use the noahlink.
                     *  
                     *  This issue only occured when multiple different executables used the noahlink 
                     *  without realizing that both were communication on same wiredless device.
                     */

                    if (ex.InnerException is SmpDeviceException xxSmpDeviceException)
                    {
                        if (xxSmpDeviceException.ErrorCode == HciErrorCode.TransactionCollisionLmpError)
                        {
                            // With three attempts, a collision on attempt 1 or 2 (attemptCount 0
                            // or 1) logs and waits one second, while a collision on attempt 3
                            // (attemptCount 2) throws. A connect therefore takes at most three
                            // tries and about two seconds of delay.
                            if (attemptCount + 1 < maxAttempts) // initial attempt plus 2 retries
                            {
                                var logString = string.Format(CultureInfo.InvariantCulture, $"SmpDeviceException: LMP Error Transaction Collision. Connect retry");
                                logger?.Error($"{logString}", nameof(ConnectAsync));
                                await Task.Delay(TimeSpan.FromSeconds(1)).ConfigureAwait(continueOnCapturedContext: false);
                            }
                            else
                            {
                                var logString = string.Format(CultureInfo.InvariantCulture, $"SmpDeviceException: Connect FAILED after {maxAttempts} attempts due to LMP Error Transaction Collision");
                                logger?.Error($"{logString}", nameof(ConnectAsync));
                                throw new WrappedSmpDeviceException(message: xxSmpDeviceException.Message, innerException: xxSmpDeviceException);
                            }
                        }
                        else
                        {
                            throw new WrappedSmpDeviceException(message: xxSmpDeviceException.Message, innerException: xxSmpDeviceException);
                        }
                    }
                    else
                    {
                        throw new WrappedCPDException(message: ex.Message, innerException: ex);
                    }
                }

                // Reached only after a retried collision, because success breaks out of the loop
                // and every other path throws. The loop never ends by running out of attempts,
                // since the final collision throws first.
                attemptCount++;
            }
        }

        public Task DisconnectAsync()
        {
            return Task.Run(action: () =>
            {
                nativeBleDevice.Disconnect();
            });
        }

        public async Task<IServiceWrapper> DiscoverServiceAsync(string uuid)
        {
            IService service = null;
            await Task.Run(action: () =>
            {
                var guidUuid = Uuid.Create(uuid); // bleio needs this type, so let's create one
                service = nativeBleDevice.DiscoverService(guidUuid);
            }).ConfigureAwait(continueOnCapturedContext: false);

            // A service that is not found is reported as InvalidOperationException naming the
            // requested uuid, never as a null wrapper.
            if (service == null)
                throw new InvalidOperationException(FormattableString.Invariant($"Could not find service {uuid}"));

            return new ServiceNativeCPD1Impl(service);
        }

        public async Task<IEnumerable<IServiceWrapper>> DiscoverAllServicesAsync()
        {
            ServiceCollection ret = null;
            await Task.Run(action: () => { ret = nativeBleDevice.DiscoverServices(); }).ConfigureAwait(continueOnCapturedContext: false);
            // A null collection from the library is returned as null, not as an empty sequence.
            // The Select is lazy, so each enumeration creates new wrappers.
            return ret?.Select(x => new ServiceNativeCPD1Impl(x));
        }

        public bool HasService(string serviceuUid)
        {
            // SingleOrDefault throws if the advertisement carries more than one incomplete 128-bit
            // UUID entry. Missing advertising data gives null, which matches only a null argument.
            return nativeBleDevice?.AdData?.DataTypes?.GetByType<Nibelung.Domain.DataTypes.IncompleteUuid128DataType>()?.SingleOrDefault()?.ToString() == serviceuUid;
        }

        public bool IsCompany(int companyCode)
        {
            // Missing advertising data or no company identifier gives null, so the result is
            // false.
            return nativeBleDevice?.AdData?.DataTypes?.GetCompanyIdentifierCode() == companyCode;
        }

        public Task<int> NegotiateMTUAsync()
        {
            return Task.Run(function: () =>
            {
                try
                {
                    return nativeBleDevice.NegotiateMTU();
                }
                catch (CPDTimeoutException ex)
                {
                    throw new WrappedCPDTimeoutException(message: ex.Message, innerException: ex);
                }
                catch (CPDException ex)
                {
                    throw new Nibelung.CPD.Exceptions.CPDException(message: ex.Message, inner: ex);
                }
            });
        }

        public async Task<IDeviceIdentity> PerformBondingAsync(string passcode)
        {
            IDeviceIdentity ret = null;
            await Task.Run(action: () => { ret = new DeviceIdentityNativeImpl(nativeBleDevice.SecurityManager.PerformBonding(passcode)); }).ConfigureAwait(continueOnCapturedContext: false);
            return ret;
        }

        public async Task<int> ResolveDeviceIdentityAsync(IDeviceIdentity[] deviceIdentitiesToResolve)
        {
            int ret = -1;
            // Every identity must be a DeviceIdentityNativeImpl. Any other type turns into null
            // through the as-cast and then fails when DeviceIdentity is read.
            await Task.Run(action: () => { ret = nativeBleDevice.SecurityManager.ResolveDeviceIdentity(deviceIdentitiesToResolve.Select(x => (x as DeviceIdentityNativeImpl).DeviceIdentity).ToArray()); }).ConfigureAwait(continueOnCapturedContext: false);
            return ret;
        }

        public Task UpdateConnectionParametersAsync(ushort latency, ushort connectedSupervisionTimeoutInMilliseconds)
        {
            return Task.Run(action: () =>
            {
                nativeBleDevice.UpdateConnectionParameters(minConnectionIntervalInMilliseconds: MinConnectionIntervalMs,
                                                           maxConnectionIntervalInMilliseconds: MaxConnectionIntervalMs,
                                                           latency: latency,
                                                           connectionSupervisionTimeoutInMilliseconds: connectedSupervisionTimeoutInMilliseconds);
            });
        }

        public Task ClearIdentityAsync()
        {
            nativeBleDevice.SecurityManager.ClearIdentity();
            return Task.CompletedTask;
        }

        public void ForgetServices()
        {
            nativeBleDevice.ForgetServices();
        }


        #endregion Methods

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(obj: this);
        }

        /// <summary>
        /// There is no finalizer, so a call with disposing false does nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Objects not owned should be removed from event handlers
            if (disposing)
            {
                nativeBleDevice.OnDisconnect -= NativeBleDevice_OnDisconnectImpl; // the call here is the last chance to actually call the event should it have some pending state
                onDisconnectInternal = null; // continuing to use the object after the call to dispose (which should not happen when following the disposable pattern) will not trigger the event

                // Remove the handler registered on the CpDevice:
                nativeBleDevice.CpDevice.OnUSBDisconnect -= OnUSBDisconnectEventHandler;

                nativeBleDevice.Dispose(); // take the object we wrap with us when disposing
            }
        }
    }
}
