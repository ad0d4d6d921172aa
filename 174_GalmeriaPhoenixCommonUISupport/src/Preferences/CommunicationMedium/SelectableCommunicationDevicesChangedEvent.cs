using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support.Preferences.CommunicationMedium
{
    /// <summary>
    /// Phoenix event signalling that the list of available/selectable communication/transfer devices has changed.
    /// </summary>
    public class SelectableCommunicationDevicesChangedEvent : PhoenixEvent<SelectableCommunicationDevicesChangedEvent>
    {
        /// <summary>
        /// Gets or sets the list of available/selectable communication/transfer devices.
        /// </summary>
        public IEnumerable<CommunicationMediumData> SelectableDevices { get; set; }
    }
}
