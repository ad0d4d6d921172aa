/*
 * Adapts the HAL device data update manager to the business-logic interface, translating packages,
 * categories and status between the two type families. Callbacks are wrapped and stored per medium
 * session. Applying a package subscribes that session's wrapper to the HAL manager's events, and
 * UnregisterCallbacks later unsubscribes and discards it. Status, key id and current-package
 * queries pass straight through, converting only their arguments or results.
 */
using PackageCategory = Syrora.MpHal.DeviceUpdateManager.PackageCategory;
using Galmeria.Phoenix.BusinessLogic.DeviceDataUpdate;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Both exports are marked singleton, and the wrapper storage below lives as long as this
    /// instance, so whatever is stored in it outlives any single call.
    /// </summary>
    [Export("HalManagerAdapter", typeof (IDeviceDataUpdateManager), typeof (IDeviceDataUpdateManagerCallbacksCleaner), IsSingleton = true)]
    [Export(typeof (IDeviceDataUpdateManagerCallbacksCleaner), IsSingleton = true)]
    internal class DeviceDataUpdateManagerAdapter : IDeviceDataUpdateManager, IDeviceDataUpdateManagerCallbacksCleaner
    {
        private readonly Syrora.MpHal.DeviceUpdateManager.IDeviceDataUpdateManager deviceDataUpdateManager;
        /// <summary>
        /// Keyed by medium session id alone, so every apply in one session shares one wrapper
        /// regardless of port.
        /// </summary>
        private readonly WrappedCallbackStorage<string, DeviceDataUpdateCallbackWrapper> wrappedDeviceDataUpdateCallbacks;

        [ImportingConstructor]
        public DeviceDataUpdateManagerAdapter(Syrora.MpHal.DeviceUpdateManager.IDeviceDataUpdateManager deviceDataUpdateManager)
        {
            this.deviceDataUpdateManager = deviceDataUpdateManager;
            this.wrappedDeviceDataUpdateCallbacks = new WrappedCallbackStorage<string, DeviceDataUpdateCallbackWrapper>();
        }

        public async Task ApplyDeviceDataUpdatePackageAsync(string mediumSessionId, string port, Guid updateToken, DeviceDataUpdatePackage package, IDeviceDataUpdateCallbacks callbacks)
        {
            // callbacks.ApplyHalWrapping() is evaluated on every call before the storage is
            // consulted. The storage then decides whether a wrapper already stored for this
            // session is the one returned.
            var nativeCallback = wrappedDeviceDataUpdateCallbacks.GetOrAddHalWrappedCallback(mediumSessionId, callbacks.ApplyHalWrapping());

            // Only the first apply in a session subscribes. Later applies find the wrapper already
            // subscribed and skip this step.
            if (!nativeCallback.IsSubscribed)
                nativeCallback.SubscribeToEvents(deviceDataUpdateManager, mediumSessionId);

            // Packages from this path are always sent with the SpokenNotifications category, the
            // one GetCurrentDeviceDataUpdatePackageAsync reads them back by.
            await deviceDataUpdateManager.ApplyDeviceDataUpdatePackageAsync(mediumSessionId, port, updateToken, package.ToHalType(), PackageCategory.SpokenNotifications);
        }

        public Task<int> GetKeyIdAsync(string mediumSessionId, string port)
        {
            return deviceDataUpdateManager.GetKeyIdAsync(mediumSessionId, port);
        }

        public Task<IReadOnlyDictionary<string, object>> GetCurrentDeviceDataUpdatePackageAsync(string mediumSessionId, string port, BusinessLogic.DeviceDataUpdate.PackageCategory packageCategory)
        {
            return deviceDataUpdateManager.GetCurrentDeviceDataUpdatePackageAsync(mediumSessionId, port, packageCategory.ToHalType());
        }

        public Task<BusinessLogic.HardwareAbstractionFacade.DeviceDataUpdateStatusInformation> GetDeviceDataUpdateStatusAsync(string mediumSessionId, string port)
        {
            // Runs the HAL call and the ToPhoenixType conversion on a thread-pool thread.
            // ConfigureAwait(false) keeps the conversion from resuming on a captured context.
            return Task.Run(async () =>
                            {
                                var status = await deviceDataUpdateManager.GetDeviceDataUpdateStatusAsync(mediumSessionId, port).ConfigureAwait(false);

                                return status.ToPhoenixType();
                            });
        }

        public void UnregisterCallbacks(string mediumSessionId)
        {
            // Does nothing when the session never applied a package through this adapter or was
            // already unregistered.
            if (!wrappedDeviceDataUpdateCallbacks.TryGetHalWrappedCallback(mediumSessionId, out var nativeCallback))
                return;

            if (nativeCallback.IsSubscribed)
                nativeCallback.UnsubscribeFromEvents(deviceDataUpdateManager);

            // Removed after unsubscribing, so a later apply for the same session finds no stored
            // wrapper and subscribes the one it gets.
            wrappedDeviceDataUpdateCallbacks.RemoveWrappedCallback(mediumSessionId);
        }
    }
}
