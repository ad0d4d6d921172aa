/*
 * Read-only view of the connected device: its available modes, sides and test numbers, its model,
 * API version and serial number, and flags that report whether server info and speechmap data have
 * been filled.
 */
using System.Collections.ObjectModel;
using Gallavia.Speechmap;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    public interface ISelmeMexAccessorReadOnly
    {
        ReadOnlyCollection<IMode> Modes { get; }
        ReadOnlyCollection<ISide> Sides { get; }
        ReadOnlyCollection<ITestNumber> TestNumbers {get;}

        string Model { get; }
        string DisplayNameModel { get; }
        string ApiVersion { get; }
        string SerialNumber { get; }

        /// <summary>
        /// Both flags let callers check whether the matching properties hold data before reading
        /// them.
        /// </summary>
        bool IsServerInfoFilled { get; }
        bool IsSpeechmapFilled { get; }
    }
}
