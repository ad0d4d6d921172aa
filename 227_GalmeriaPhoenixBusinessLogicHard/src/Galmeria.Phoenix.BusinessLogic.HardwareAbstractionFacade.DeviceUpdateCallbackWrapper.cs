using Syrora.MpHal.DeviceUpdateManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Contains extension methods to apply the <see cref="DeviceUpdateCallbacksWrapper"/>.
    /// </summary>
    internal static class DeviceUpdateCallbacksExtensions
    {
        /// <summary>
        /// Applies the <see cref="DeviceUpdateCallbacksWrapper"/> to the provided <see cref="IDeviceUpdateCallbacks"/>.
        /// </summary>
        /// <param name="deviceUpdateCallbacks">The <see cref="IDeviceUpdateCallbacks"/> to pass it through.</param>
        /// <returns>The <see cref="DeviceUpdateCallbacksWrapper"/> paired with the provided <see cref="IDeviceUpdateCallbacks"/>.</returns>
        internal static DeviceUpdateCallbacksWrapper ApplyHalWrapping(this IDeviceUpdateCallbacks deviceUpdateCallbacks)
        {
            return new DeviceUpdateCallbacksWrapper(deviceUpdateCallbacks);
        }
    }

    /// <summary>
    /// Wraps known <see cref="IDeviceUpdateCallbacks"/>.
    /// </summary>
    internal class DeviceUpdateCallbacksWrapper
    {
        /// <summary>
        /// The contained <see cref="IDeviceUpdateCallbacks"/>.
        /// </summary>
        private readonly IDeviceUpdateCallbacks deviceUpdateCallbacks;

        /// <summary>
        /// The port used to filter events for relevant sessions.
        /// </summary>
        private string port;

        /// <summary>
        /// The medium session id used to filter events for relevant sessions.
        /// </summary>
        private string mediumSessionId;

        /// <summary>
        /// Stores the DeviceUpdateManager for unsubscribing from events, once a session is finished
        /// </summary>
        private global::Syrora.MpHal.DeviceUpdateManager.IDeviceUpdateManager deviceUpdateManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceUpdateCallbacksWrapper"/> class.
        /// </summary>
        /// <param name="deviceUpdateCallbacks"></param>
        public DeviceUpdateCallbacksWrapper(IDeviceUpdateCallbacks deviceUpdateCallbacks)
        {
            this.deviceUpdateCallbacks = deviceUpdateCallbacks;
        }

        /// <summary>
        /// Subscribes to underlying HAL events.
        /// </summary>
        /// <param name="deviceUpdateManager">The <see cref="IDeviceUpdateManager"/>.</param>
        /// <param name="port">The port identifier where the session is claimed against upon.</param>
        /// <param name="mediumSessionId">The medium session id to listen for.</param>
        public void SubscribeToEvents(global::Syrora.MpHal.DeviceUpdateManager.IDeviceUpdateManager deviceUpdateManager, string mediumSessionId, string port)
        {
            // The manager is kept so the status handler can unsubscribe by itself once an update
            // completes.
            this.deviceUpdateManager = deviceUpdateManager;
            // Sets the session id and port id to be used for filtering
            this.mediumSessionId = mediumSessionId;
            this.port = port;

            // Subscribes to relevant events
            deviceUpdateManager.DeviceUpdateError += this.OnDeviceUpdateError;
            // Subscribing twice attaches each handler twice. The stored manager, session and port
            // are those of the last call.
            deviceUpdateManager.DeviceUpdateProgressChanged += this.OnDeviceUpdateProgressChanged;
            deviceUpdateManager.DeviceUpdateStatusChanged += this.OnDeviceUpdateStatusChanged;

        }

        /// <summary>
        /// Un-subscribes to underlying HAL events.
        /// </summary>
        /// <param name="deviceUpdateManager">The <see cref="IDeviceUpdateManager"/>.</param>
        public void UnsubscribeFromEvents(global::Syrora.MpHal.DeviceUpdateManager.IDeviceUpdateManager deviceUpdateManager)
        {
            // Un-subscribes to the relevant events.
            deviceUpdateManager.DeviceUpdateError -= this.OnDeviceUpdateError;
            deviceUpdateManager.DeviceUpdateProgressChanged -= this.OnDeviceUpdateProgressChanged;
            deviceUpdateManager.DeviceUpdateStatusChanged -= this.OnDeviceUpdateStatusChanged;
        }

        /// <summary>
        /// Handles <see cref="IDeviceUpdateManager.DeviceUpdateError"/>.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="UpdateErrorEventArgs"/> instance containing the event data.</param>
        private void OnDeviceUpdateError(object sender, UpdateErrorEventArgs e)
        {
            // Both the session id and the port must match, so updates on other ports in the same
            // session are ignored.
            if (this.mediumSessionId == e.MediumSessionId && this.port == e.Port)
            {
                this.deviceUpdateCallbacks.UpdateError(e.MediumSessionId, e.Port, e.ErrorId, e.InfoMessage);
            }
        }

        /// <summary>
        /// Handles <see cref="IDeviceUpdateManager.DeviceUpdateProgressChanged"/>.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="UpdateProgressChangedEventArgs"/> instance containing the event data.</param>
        private void OnDeviceUpdateProgressChanged(object sender, UpdateProgressChangedEventArgs e)
        {
            if (this.mediumSessionId == e.MediumSessionId && this.port == e.Port)
            {
                // A missing progress value is forwarded as null instead of being converted.
                this.deviceUpdateCallbacks.UpdateProgressChanged(e.MediumSessionId, e.Port, e.Progress?.ToPhoenixType());
            }
        }

        /// <summary>
        /// Handles <see cref="IDeviceUpdateManager.DeviceUpdateStatusChanged"/>.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="UpdateStatusChangedEventArgs"/> instance containing the event data.</param>
        private void OnDeviceUpdateStatusChanged(object sender, UpdateStatusChangedEventArgs e)
        {
            if (this.mediumSessionId == e.MediumSessionId && this.port == e.Port)
            {
                // The callback runs before unsubscribing, so the Completed or TerminatingUpdate
                // status itself is still delivered. Afterwards no further events arrive.
                this.deviceUpdateCallbacks.UpdateStatusChanged(e.MediumSessionId, e.Port, e.Status.ToPhoenixType().Value);
                if (e.Status == DeviceUpdateStatus.Completed || e.Status == DeviceUpdateStatus.TerminatingUpdate)
                {
                    // This uses the manager stored by the last SubscribeToEvents call.
                    UnsubscribeFromEvents(this.deviceUpdateManager);
                }
            }
        }
    }
}
