/*
 * Exports to MEF an IDeviceFilter, named "Enlil", that sets up the base USB filter with both
 * vendor IDs, the CosmosAnyDummyPid product ID and the HID interface GUID.
 */
using System.ComponentModel.Composition;
using EUsbVendorIDs = Galmeria.Cosmos.EnlilProtocol.EUsbVendorIDs;
using EUsbProductIDs = Galmeria.Cosmos.EnlilProtocol.EUsbProductIDs;


namespace Galmeria.Cosmos
{
  [Export(typeof(IDeviceFilter))]
  class EnlilDeviceFilter : UsbDeviceFilter
  {
    public EnlilDeviceFilter()
      : base(new int[] { (int)EUsbVendorIDs.Raldeno, (int)EUsbVendorIDs.Zallalix }, (int)EUsbProductIDs.CosmosAnyDummyPid, 1, "Enlil", 
             CosmosDeviceManager.GUID_DEVINTERFACE_HID, UsbDeviceFilter.MultiInterface.Any, 0)
    { }
  }

}
