/*
 * Builds the device wrapper for a NoahLink Wireless adapter from one of two native libraries:
 * Nibelung2, which works asynchronously, and Nibelung, which works synchronously. Each factory
 * enumerates the attached devices, takes the first one, and opens it with a fixed connection
 * timeout. It then wraps the device together with the shared logger provider. For the library
 * errors caught here, callers see the medium service's own wrapped exception types instead of the
 * library types.
 */
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;
using Syrora.MpHal.LoggingInterface;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl
{
    internal class CPDevice2FactoryNativeImpl : ICPDeviceFactory
    {
        private ILoggerProvider loggerProvider;
        /// <summary>
        /// Set on the Nibelung2 device before the wrapper is initialized. It is five seconds here,
        /// against one second in the older factory.
        /// </summary>
        private readonly TimeSpan connectionTimeout = TimeSpan.FromSeconds(5);

        public CPDevice2FactoryNativeImpl(ILoggerProvider loggerProvider)
        {            
            this.loggerProvider = loggerProvider;
        }

        public async Task<ICPDeviceWrapper> CreateAsync(IBondingManager bondingManager, MediumConnection mediumConnection)
        {
            try
            {
                // The enumerator is disposed once the wrapper is returned, and also when any step
                // inside throws.
                using (var enumerator = new global::Nibelung2.CPD.DeviceEnumerator())
                {
                    // FirstOrDefault yields null when no device is enumerated, and that null is
                    // passed to CPDevice.CreateAsync unchanged.
                    var device = (await enumerator.EnumerateDevicesAsync().ConfigureAwait(false)).FirstOrDefault();

                    var cpDevice = await global::Nibelung2.CPD.CPDevice.CreateAsync(device).ConfigureAwait(false);
                    cpDevice.ConnectionTimeout = connectionTimeout;
                    var cpDeviceNativeImpl = new CPDevice2NativeImpl(cpDevice, loggerProvider);
                    // Awaited before returning, so callers receive a wrapper whose initialization
                    // has finished. An initialization failure surfaces here and goes through the
                    // catch blocks below.
                    await cpDeviceNativeImpl.Initialization.ConfigureAwait(false);
                    return cpDeviceNativeImpl;
                }
            }
            catch (global::Nibelung2.CPD.Exceptions.NoNoahLINKWirelessFoundException ex)
            {
                throw new WrappedNoNoahLINKWirelessFoundException(ex.Message, ex);
            }
            catch (global::Nibelung2.CPD.Exceptions.AlreadyConnectedException ex)
            {
                // An already-connected adapter is reported with the same wrapped exception type as
                // a missing one.
                throw new WrappedNoNoahLINKWirelessFoundException(ex.Message, ex);
            }
            catch (global::Nibelung2.CPD.Exceptions.CPDException ex)
            {
                // Catches any CPDException not matched by the two specific cases above.
                throw new WrappedCPDException(ex.Message, ex);
            }
        }
    }

    internal class CPDeviceFactoryNativeImpl : ICPDeviceFactory
    {
        private readonly TimeSpan connectionTimeout = TimeSpan.FromSeconds(1);
        private readonly ILoggerProvider loggerProvider;

        public CPDeviceFactoryNativeImpl(ILoggerProvider loggerProvider)
        {
            this.loggerProvider = loggerProvider;
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task. Exceptions below are therefore
        /// thrown from the call itself, not through the returned task.
        /// </summary>
        public Task<ICPDeviceWrapper> CreateAsync(IBondingManager bondingManager, MediumConnection mediumConnection)
        {
            global::Nibelung.CPD.DeviceEnumerator enumerator = null;
            global::Nibelung.CPD.CPDevice cpDevice = null;
            try
            {
                enumerator = new global::Nibelung.CPD.DeviceEnumerator();
                var device = enumerator.EnumerateDevices().FirstOrDefault();

                cpDevice = new global::Nibelung.CPD.CPDevice(device) { ConnectionTimeout = connectionTimeout };

                return Task.FromResult((ICPDeviceWrapper)new CPDeviceNativeImpl(cpDevice, loggerProvider));
            }
            catch (global::Nibelung.CPD.Exceptions.NoNoahLINKWirelessFoundException ex)
            {
                throw new WrappedNoNoahLINKWirelessFoundException(ex.Message, ex);
            }
            catch (global::Nibelung.CPD.Exceptions.AlreadyConnectedException ex)
            {
                throw new WrappedNoNoahLINKWirelessFoundException(ex.Message, ex);
            }
            catch (global::Nibelung.CPD.Exceptions.CPDException ex)
            {
                throw new WrappedCPDException(ex.Message, ex);
            }
            finally
            {
                // The null check covers the case where the enumerator constructor itself threw.
                enumerator?.Dispose();
            }
        }
    }
}
