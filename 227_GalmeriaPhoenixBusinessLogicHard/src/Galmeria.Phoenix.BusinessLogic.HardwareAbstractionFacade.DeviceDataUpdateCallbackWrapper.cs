using Syrora.MpHal.DeviceUpdateManager;
using System.Threading;


namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Contains extension methods to apply the <see cref="DeviceDataUpdateCallbackWrapper"/>.
    /// </summary>
    internal static class DeviceDataUpdateCallbacksExtensions
    {
        /// <summary>
        /// Applies the <see cref="DeviceDataUpdateCallbackWrapper"/> to the provided <see cref="IDeviceDataUpdateCallbacks"/>.
        /// </summary>
        /// <param name="deviceDataUpdateCallbacks">The <see cref="IDeviceDataUpdateCallbacks"/> to pass it through.</param>
        /// <returns>The <see cref="DeviceDataUpdateCallbackWrapper"/> paired with the provided <see cref="IDeviceDataUpdateCallbacks"/>.</returns>
        internal static DeviceDataUpdateCallbackWrapper ApplyHalWrapping(this IDeviceDataUpdateCallbacks deviceDataUpdateCallbacks)
        {
            return new DeviceDataUpdateCallbackWrapper(deviceDataUpdateCallbacks);
        }
    }

    /// <summary>
    /// Wraps known <see cref="IDeviceDataUpdateCallbacks"/>.
    /// </summary>
    internal class DeviceDataUpdateCallbackWrapper
    {
        /// <summary>
        /// The contained <see cref="IDeviceDataUpdateCallbacks"/>.
        /// </summary>
        private readonly IDeviceDataUpdateCallbacks deviceDataUpdateCallbacks;
        private string sessionId;
        /// <summary>
        /// This is an int so Interlocked can work on it. 1 means subscribed and 0 means not.
        /// </summary>
        private int isSubscribed;


        public bool IsSubscribed
        {
            // Comparing 1 with 1 reads the value atomically without ever changing it.
            get => (Interlocked.CompareExchange(ref this.isSubscribed, 1, 1) == 1);
            set
            {
                if (value)
                {
                    // This only moves 0 to 1. Setting true when already subscribed leaves the
                    // value as it is.
                    Interlocked.CompareExchange(ref this.isSubscribed, 1, 0);
                }
                else
                {
                    Interlocked.CompareExchange(ref this.isSubscribed, 0, 1);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceDataUpdateCallbackWrapper"/>
        /// </summary>
        /// <param name="deviceDataUpdateCallbacks">deviceDataUpdateCallbacks</param>
        public DeviceDataUpdateCallbackWrapper(IDeviceDataUpdateCallbacks deviceDataUpdateCallbacks)
        {
            this.deviceDataUpdateCallbacks = deviceDataUpdateCallbacks;
        }

        /// <summary>
        /// Subscribes to underlying HAL events.
        /// </summary>
        /// <param name="deviceDataUpdateManager">The <see cref="IDeviceDataUpdateManager"/>.</param>
        /// <param name="sessionId">The medium session id to listen for.</param>
        public void SubscribeToEvents(global::Syrora.MpHal.DeviceUpdateManager.IDeviceDataUpdateManager deviceDataUpdateManager, string sessionId)
        {
            // Sets the session id to be used for filtering
            this.sessionId = sessionId;

            // The flag is raised before the handlers are attached and lowered before they are
            // detached. Readers may therefore see true briefly before any event can arrive.
            this.IsSubscribed = true;

            // Subscribes to relevant events
            deviceDataUpdateManager.DeviceDataUpdateStatusChanged += OnDeviceDataUpdateStatusChanged;
            deviceDataUpdateManager.DeviceDataUpdateError += OnDeviceDataUpdateError;
        }

        /// <summary>
        /// Un-subscribes to underlying HAL events.
        /// </summary>
        /// <param name="deviceDataUpdateManager">The <see cref="IDeviceDataUpdateManager"/>.</param>
        public void UnsubscribeFromEvents(global::Syrora.MpHal.DeviceUpdateManager.IDeviceDataUpdateManager deviceDataUpdateManager)
        {
            this.IsSubscribed = false;
            // Un-subscribes to the relevant events.
            deviceDataUpdateManager.DeviceDataUpdateStatusChanged -= OnDeviceDataUpdateStatusChanged;
            deviceDataUpdateManager.DeviceDataUpdateError -= OnDeviceDataUpdateError;
        }

        #region Event handling

        /// <summary>
        /// Handles <see cref="IDeviceDataUpdateManager.DeviceDataUpdateError"/>.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DeviceDataUpdateErrorEventArgs"/> instance containing the event data.</param>
        private void OnDeviceDataUpdateError(object sender, DeviceDataUpdateErrorEventArgs e)
        {
            // Only the medium session id is compared. Errors from any port in that session are
            // forwarded.
            if (this.sessionId == e.MediumSessionId)
            {
                deviceDataUpdateCallbacks.UpdateError(e.MediumSessionId, e.Port, e.ErrorId, e.InfoMessage);
            }
        }

        private void OnDeviceDataUpdateStatusChanged(object sender, DeviceDataUpdateStatusChangedEventArgs e)
        {
            if (this.sessionId == e.MediumSessionId)
            {
                // As with errors, the port is not part of the filter, and is passed on to the
                // callbacks.
                deviceDataUpdateCallbacks.UpdateStatusChanged(e.MediumSessionId, e.Port, e.Status.ToPhoenixType());
            }
        }
        #endregion
    }
}
