/*
 * A USB device filter exported to MEF, passing identifiers 1003 and 24840, the Cosmos interface
 * GUID and MultiInterface.First to its base.
 */
using System.ComponentModel.Composition;

namespace Galmeria.Cosmos.Streamer1
{
    [Export(typeof(IDeviceFilter))]
    internal class Streamer1DeviceFilter : UsbDeviceFilter
    {
        public Streamer1DeviceFilter()
            : base(1003, 24840, "Streamer1", CosmosDeviceManager.GUID_DEVINTERFACE_COSMOS, UsbDeviceFilter.MultiInterface.First, 0)
        {
        }
    }
}
