using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService
{
    /// <summary>
    /// Callbacks return Task so the caller can await the handling of each state change.
    /// </summary>
    public interface IBleStateChangeCallback
    {
        /// <summary>
        ///     Called when a Ble device is connected based on the available service methods
        /// </summary>
        /// <param name="port"></param>
        /// <param name="gapDeviceName">et andet gap device navn </param>
        /// <returns>port name and advertisement data peirpheral name</returns>
        Task BleDeviceConnected(string port, string gapDeviceName = "");

        /// <summary>
        ///     Called when a Ble device is disconnected based on the available service methods.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="gapDeviceName">port name and advertisement data peirpheral name</param>
        /// <returns></returns>
        Task BleDeviceDisconnected(string port, string gapDeviceName = "");
    }
}
