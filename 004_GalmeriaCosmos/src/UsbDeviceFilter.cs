/*
 * Decides whether a device path belongs to a device this filter accepts, and carries the interface
 * Guid and contract string that go with it. Without a filterDef, Match searches the lowercased
 * path for a vid/pid pair built from the filter's own ids. With one, it decodes the path's VID and
 * PID through UsbSmartPid and compares product, company and brand. Any device that matches must
 * then pass the multi-interface rule, which looks for an "&mi_" tag directly after the
 * 17-character vid/pid pair.
 */
using System;

namespace Galmeria.Cosmos
{
    public class UsbDeviceFilter : IDeviceFilter
    {
        /// <summary>
        /// Only Mandatory and Prohibited change Match. Dontcare and the aliases valued 201 and
        /// above fall to its default case and accept any interface, so Exclusive, for example,
        /// behaves as Dontcare. First, MatchInterfaceId and HasMultipleInterfaces equal Mandatory,
        /// and SecondUsageIfFirst equals Prohibited.
        /// </summary>
        public enum MultiInterface
        {
            Mandatory,
            Prohibited,
            Dontcare,
            // Names the callers use.
            First = Mandatory, MatchInterfaceId = Mandatory, HasMultipleInterfaces = Mandatory, SecondUsageIfFirst = Prohibited, MatchAlternateSetting = 201, Exclusive = 202, Any = 203, IgnoreInterfaceId = 204, SecondInterface = 205, TargetedInterfaceNew = 207,
        }

        /// <summary>
        /// Every VID accepted in the filter-less path. The int constructors wrap a single VID in a
        /// one-element array.
        /// </summary>
        private int[] vendorId;

        /// <summary>
        /// When null, Match never matches, both without a filterDef and in the USB_VID_BELMEREX
        /// branch.
        /// </summary>
        private int? productId;

        /// <summary>
        /// Interface number, written as two hex digits in the "&amp;mi_" tag; for example, 2
        /// becomes "&amp;mi_02".
        /// </summary>
        private int multiInterfaceId;

        /// <summary>
        /// Decoded smart-PID product the device must carry. Only the last constructor sets it, so
        /// filters built by the others require product 0.
        /// </summary>
        private int product;

        private MultiInterface multiInterfaceRule;

        private Guid interfaceGuid;

        private string contract;

        public UsbDeviceFilter(int vId, int pId, string contract, Guid interfaceGuid, MultiInterface multiInterfaceRule, int miId = 0)
        {
            this.vendorId = new int[1] {vId};
            this.productId = pId;
            this.multiInterfaceRule = multiInterfaceRule;
            this.multiInterfaceId = miId;
            this.contract = contract;
            this.interfaceGuid = interfaceGuid;
        }

        public UsbDeviceFilter(int vId, int pId, string contract, Guid interfaceGuid)
        {
            this.vendorId = new int[1] {vId};
            this.productId = pId;
            this.multiInterfaceRule = MultiInterface.Dontcare;
            this.multiInterfaceId = 0;
            this.contract = contract;
            this.interfaceGuid = interfaceGuid;
        }

        public UsbDeviceFilter(int[] vId, int pId, string contract, Guid interfaceGuid, MultiInterface multiInterfaceRule, int miId = 0)
        {
            this.vendorId = new int[vId.Length];
            this.vendorId = vId;
            this.productId = pId;
            this.multiInterfaceRule = multiInterfaceRule;
            this.multiInterfaceId = miId;
            this.contract = contract;
            this.interfaceGuid = interfaceGuid;
        }

        public UsbDeviceFilter(int[] vId, int? pId, int product, string contract, Guid interfaceGuid, MultiInterface multiInterfaceRule, int miId = 0)
        {
            this.vendorId = new int[vId.Length];
            this.vendorId = vId;
            this.productId = pId;
            this.product = product;
            this.multiInterfaceRule = multiInterfaceRule;
            this.multiInterfaceId = miId;
            this.contract = contract;
            this.interfaceGuid = interfaceGuid;
        }

        public Guid DeviceInterfaceGuid
        {
            get { return interfaceGuid; }
        }

        public string Contract
        {
            get { return contract; }
        }

        public bool Match(string DevicePath, CosmosDeviceManager.filterDef? DeviceFilter)
        {
            ushort usbVendor, usbProduct;

            // Index of the match in the lowercased path, or -1; the interface rule counts from it.
            int pid = -1;
            bool deviceMatch = false;

            // decode the smart PID (if present) from the device path
            UsbSmartPid.GetVidAndPidFromPath(DevicePath, out usbVendor, out usbProduct);

            // Filter-less path. For example, VID 0x1a17 with productId 0x30 builds
            // "vid_1a17&pid_0030" and takes its first index in the lowercased path; the first VID
            // in vendorId that is found wins.
            if ( DeviceFilter == null && productId != null )
            {
                foreach (int vid in this.vendorId)
                {
                    string vidPid = string.Format("vid_{0:x4}&pid_{1:x4}", vid, productId);

                    pid = DevicePath.ToLower().IndexOf(vidPid);
                    if (pid >= 0)
                    {
                        deviceMatch = true;
                        break;
                    }
                }
            }
            else if (DeviceFilter.HasValue && Array.IndexOf(DeviceFilter.Value.filterVendor, usbVendor) >= 0)
            {
                // if the connected device has a VID that's filtered apply additional PID match (Belmerex or GALMERIA|OEMs)
                if (usbVendor == UsbSmartPid.USB_VID_BELMEREX)
                {
                    if (productId != null)
                    {
                        string vidPid = string.Format("vid_{0:x4}&pid_{1:x4}", UsbSmartPid.USB_VID_BELMEREX, productId);

                        pid = DevicePath.ToLower().IndexOf(vidPid);
                        // Belmerex devices only match a GALMERIA or GENERIC company filter.
                        deviceMatch = (pid >= 0 && ((DeviceFilter.HasValue && DeviceFilter.Value.filterCompany == UsbSmartPid.eCompany.GALMERIA) || (DeviceFilter.HasValue && DeviceFilter.Value.filterCompany == UsbSmartPid.eCompany.GENERIC)));
                    }
                }
                else if ( !deviceMatch )
                {
                    // Determine if this PID is a smart PID or not!

                    int isSmart, product, brand;
                    UsbSmartPid.eCompany company;

                    // The USB_VID_BELMEREX case is taken by the branch above, so here only a
                    // USB_VID_EVBETIX_HEARING PID whose version field is 1 decodes. Anything else
                    // is rejected before the interface rule runs.
                    if (!UsbSmartPid.DecodeSmartPid(usbVendor, usbProduct, out isSmart, out company, out product, out brand))
                    {
                        return false;
                    }

                    // Due to the &Col0X tagging of connected peripheries the DevicePath must be valid to use  
                    pid = DevicePath.ToLower().IndexOf("vid_");
                    // Anchoring at "vid_" lets the interface check below assume the pair spans 17
                    // characters from this index.
                    deviceMatch = pid >= 0;

                    // Smart PID 
                    if (isSmart == 1)
                    {
                        // Check to see if the product given in the filter is the same as the connected device before 
                        // we check for other identifiers. 
                        if ((DeviceFilter.HasValue ? DeviceFilter.Value.filterProduct : null) != null)
                        {
                            int? compare = DeviceFilter.HasValue ? DeviceFilter.Value.filterProduct : null;
                            // A filter product is checked first and then this filter's own
                            // product; both must equal the decoded one. For example, PID 0x1092
                            // decodes to product 1.
                            if (compare != product)
                            {
                                return (false);
                            }
                        }
                        
                        if (this.product != product)
                        {
                            return (false);
                        }

                        // By default we only match devices where the company matches exactly so GALMERIA == GALMERIA (we don't support
                        // GALMERIA == OEM or inter-company compatibility (for the same product across OEM/Company) i.e. a Golden is
                        // a proprietary product, whilst an Aqueo is a cross company/brand product.
                        if(company != UsbSmartPid.eCompany.GENERIC)
                        {
                            // The company check is skipped when either the device or the filter
                            // company is GENERIC. Otherwise the companies must be equal, so a
                            // NIGHTOUT device against a GALMERIA filter clears the match.
                            if (!DeviceFilter.HasValue || DeviceFilter.Value.filterCompany != UsbSmartPid.eCompany.GENERIC)
                            {
                                deviceMatch &= (DeviceFilter.HasValue ? DeviceFilter.Value.filterCompany : UsbSmartPid.eCompany.GENERIC) == company;
                            }
                        }

                        // Brand must match exactly - if the filter brand = 0 and brand id = 0 then the match will be found since 0 = 0
                        if (brand != 0)
                        {
                            if ((DeviceFilter.HasValue ? DeviceFilter.Value.filterBrand : null) != null)
                            {
                                // The &= only narrows: a brand check can clear the match but never
                                // set it.
                                deviceMatch &= (DeviceFilter.HasValue ? DeviceFilter.Value.filterBrand : null) == brand;
                            }
                        }
                        
                    }
                    else
                    {                     
                        deviceMatch = false;
                    }
                }
            }

            if (deviceMatch)
            {
                switch (this.multiInterfaceRule)
                {
                    case MultiInterface.Mandatory:
                        string mi = string.Format("&mi_{0:x2}", multiInterfaceId);
                        // The tag must sit right after the pair. With "vid_" at index 8, "&mi_02"
                        // has to start at index 25; IndexOf finds only the first tag.
                        if (DevicePath.ToLower().IndexOf(mi) == pid + 17)
                        {
                            return true;
                        }
                        break;

                    case MultiInterface.Prohibited:
                        // Accepts unless the first "&mi_" tag sits directly after the pair, so a
                        // path with no tag, where IndexOf gives -1, passes.
                        if (DevicePath.ToLower().IndexOf("&mi_") != pid + 17)
                        {
                            return true;
                        }
                        break;

                    default:
                        return true;
                }
            }

            // Reached when nothing matched or the interface rule rejected the path.
            return false;
        }
    }
}
