using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Interface for communication devices provider.
    /// </summary>
    public interface ICommunicationDevicesProvider
    {
        /// <summary>
        /// A property to get/set currently selected communication device.
        /// </summary>
        CommunicationMediumData SelectedCommunicationDevice { get; set; }

        /// <summary>
        /// A property to set currently selected communication device.
        /// </summary>
        CommunicationMediumData LastCommunicationDevice { get; set; }

        /// <summary>
        /// A property to get list of selectable communication devices.
        /// </summary>
        IEnumerable<CommunicationMediumData> SelectableCommunicationDevices { get; }

        /// <summary>
        /// A method to get medium label string.
        /// </summary>
        /// <param name="mediumName">Medium name.</param>
        /// <param name="isWireless">Whether medium is wireless.</param>
        /// <param name="userDefinedName">User defined name.</param>
        /// <param name="serialNumber">Serial number.</param>
        /// <returns>Label string.</returns>
        string GetMediumLabelString(string mediumName, bool isWireless, string userDefinedName, string serialNumber = null);
    }
}
