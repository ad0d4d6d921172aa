/*
 * Adapts the HAL device update manager and keeps one callback wrapper per session and port for the
 * length of an update session. BeginUpdateSessionAsync creates and subscribes the wrapper before
 * asking the HAL to begin. EndUpdateSessionAsync drops it, and CleanupCallback unsubscribes and
 * drops it outside that flow. Applying an update needs no callbacks and only converts the package.
 */
using TargetConnectionOption = Syrora.MpHal.DeviceUpdateManager.TargetConnectionOption;
using Galmeria.Phoenix.BusinessLogic.DeviceUpdate;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    [Export("HalManagerAdapter", typeof (IDeviceUpdateManager), typeof (IDeviceUpdateManagerCallbacksCleaner), IsSingleton = true)]
    internal class DeviceUpdateManagerAdapter : IDeviceUpdateManager, IDeviceUpdateManagerCallbacksCleaner
    {
        /// <summary>
        /// Keyed by session and port together, so update sessions on two ports of one medium
        /// session each keep their own wrapper.
        /// </summary>
        private readonly WrappedCallbackStorage<(string sessionId, string port), DeviceUpdateCallbacksWrapper> wrappedDeviceUpdateCallbacks;
        private readonly Syrora.MpHal.DeviceUpdateManager.IDeviceUpdateManager deviceUpdateManager;

        [ImportingConstructor]
        public DeviceUpdateManagerAdapter(Syrora.MpHal.DeviceUpdateManager.IDeviceUpdateManager deviceUpdateManager)
        {
            this.wrappedDeviceUpdateCallbacks = new WrappedCallbackStorage<(string sessionId, string port), DeviceUpdateCallbacksWrapper>();
            this.deviceUpdateManager = deviceUpdateManager;
        }

        public Task ApplyUpdateAsync(string mediumSessionId, string port, Guid token, CombinedUpdatePackage updatePackage)
        {
            // A null package is passed on as null rather than converted.
            return deviceUpdateManager.ApplyUpdateAsync(mediumSessionId, port, token, updatePackage?.ToHalType());
        }

        public async Task BeginUpdateSessionAsync(string mediumSessionId, string port, Guid token, string serialNumber, IDeviceUpdateCallbacks callbacks)
        {
            // Without callbacks nothing is stored or subscribed, and the HAL session begins with
            // no listener from this adapter.
            var wrappedCallbacks = callbacks != null ? wrappedDeviceUpdateCallbacks.GetOrAddHalWrappedCallback((mediumSessionId, port), callbacks.ApplyHalWrapping()) : null;

            // Subscribed before the HAL begin call, so events the HAL raises while beginning
            // already reach the wrapper.
            wrappedCallbacks?.SubscribeToEvents(deviceUpdateManager, mediumSessionId, port);

            try
            {
                await deviceUpdateManager.BeginUpdateSessionAsync(mediumSessionId, port, token, serialNumber).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // Undoes the subscription on failure. The wrapper stays stored until
                // EndUpdateSessionAsync or CleanupCallback removes it. The bare throw keeps the
                // original stack trace.
                wrappedCallbacks?.UnsubscribeFromEvents(deviceUpdateManager);

                throw;
            }
        }

        public async Task EndUpdateSessionAsync(string mediumSessionId, string port, Guid token, bool keepSopiSession)
        {
            try
            {
                // keepSopiSession true maps to KeepSopiSession, and false maps to ReconnectToHi.
                await deviceUpdateManager.EndUpdateSessionAsync(mediumSessionId, port, token, keepSopiSession ? TargetConnectionOption.KeepSopiSession : TargetConnectionOption.ReconnectToHi).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // A failed end raises no end status, so the stored wrapper is unsubscribed here.
                wrappedDeviceUpdateCallbacks.GetOrAddHalWrappedCallback((mediumSessionId, port), null)?.UnsubscribeFromEvents(deviceUpdateManager);

                throw;
            }
            finally
            {
                // The stored wrapper is dropped even if ending fails. After a successful end it
                // unsubscribes itself once the end status has been delivered.
                wrappedDeviceUpdateCallbacks.RemoveWrappedCallback((mediumSessionId, port));
            }
        }

        public void CleanupCallback(string mediumSessionId, string port)
        {
            // GetOrAddHalWrappedCallback is called with a null value to fetch the stored wrapper.
            // The null-conditional skips unsubscribing when the result is null, as when begin was
            // called without callbacks.
            wrappedDeviceUpdateCallbacks.GetOrAddHalWrappedCallback((mediumSessionId, port), null)?.UnsubscribeFromEvents(deviceUpdateManager);
            // Runs whether or not a wrapper was found or subscribed.
            wrappedDeviceUpdateCallbacks.RemoveWrappedCallback((mediumSessionId, port));
        }
    }
}
