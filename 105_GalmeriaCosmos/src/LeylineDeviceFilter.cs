/*
 * Describes the Leyline hardware to USB device matching as fixed constants: one identifier list, a
 * second identifier, a name, the HID interface GUID and the second-interface option;
 * LeylineDevice's constructors create one as their deviceFilter.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
namespace Galmeria.Cosmos
{
    [SuppressMessage(category: "Microsoft.Interoperability", checkId: "CA1400:PInvokeEntryPointsShouldExist", Justification = "Disabled pending investigation into the incorrect DllImport error.")]
    [Export(typeof(IDeviceFilter))]
    class LeylineDeviceFilter : UsbDeviceFilter
    {
        /// <summary>
        /// Adds no state or logic; all matching happens in the UsbDeviceFilter base class.
        /// </summary>
        public LeylineDeviceFilter()
            : base
            (
                new int[] { 0x1A17 },
                0x6004,
                "Leyline",
                CosmosDeviceManager.GUID_DEVINTERFACE_HID,
                UsbDeviceFilter.MultiInterface.SecondInterface,
                0
            )
        {
        }
    }
}
