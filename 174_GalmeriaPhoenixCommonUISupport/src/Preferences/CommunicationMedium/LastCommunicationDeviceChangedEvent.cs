using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support.Preferences.CommunicationMedium
{
    /// <summary>
    /// Phoenix event signalling that the last selected communication/transfer device has changed.
    /// </summary>
    public class LastCommunicationDeviceChangedEvent : PhoenixEvent<LastCommunicationDeviceChangedEvent>
    {
        /// <summary>
        /// Gets or sets the last selected communication/transfer device.
        /// </summary>
        public CommunicationMediumData LastDevice { get; set; }
    }
}
