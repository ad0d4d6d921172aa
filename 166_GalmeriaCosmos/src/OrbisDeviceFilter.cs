/*
 * Supplies the fixed USB HID matching parameters under the name Orbis, as an MEF-exported device
 * filter used by OrbisDevice.
 */
using System.ComponentModel.Composition;

namespace Galmeria.Cosmos
{
    [Export(typeof(IDeviceFilter))]
    class OrbisDeviceFilter : UsbDeviceFilter
    {
        public OrbisDeviceFilter()
            : base(new int[] { 6679 }, 24864, "Orbis", CosmosDeviceManager.GUID_DEVINTERFACE_HID, MultiInterface.Exclusive, 0)
        {
        }
    }
}
