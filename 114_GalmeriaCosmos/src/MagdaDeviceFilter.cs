/*
 * Device filter for the Magda product, exported as IDeviceFilter, handing fixed matching
 * parameters to UsbDeviceFilter.
 */
using System.ComponentModel.Composition;
using Galmeria.Cosmos;

namespace Galmeria.Cosmos
{
    [Export(typeof(IDeviceFilter))]
    class MagdaDeviceFilter : UsbDeviceFilter
    {
        public MagdaDeviceFilter()
            : base(new[] { 11910 }, null, (int)EDeviceType.eMagda, "Magda", CosmosDeviceManager.GUID_DEVINTERFACE_HID, MultiInterface.TargetedInterfaceNew, 0)
        {
        }
    }
}
