using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Decodes the VID and PID of connected USB devices into company, brand, product and OEM id.
    /// </summary>
    public static class UsbSmartPid
    {
        /// <summary>
        /// 11910 (0x2E86 is USB VID for EVBETIX Hearing).
        /// </summary>
        public const ushort USB_VID_EVBETIX_HEARING = 11910;

        /// <summary>
        /// Company key to attach to pid for selective verbose logging on nightout peripheries
        /// </summary>
        public const string COMPANY_KEY_NIGHTOUT = "2989633666e2";

        /// <summary>
        /// Company key to attach to pid for selective verbose logging on development peripheries 
        /// </summary>
        internal const string COMPANY_KEY_DEVELOPMENT = "1d516604f34d";

        /// <summary>
        /// Company key to attach to pid for selective verbose logging on GALMERIA id peripheries
        /// </summary>
        internal const string COMPANY_KEY_GALMERIA = "189b532efb4a";

        /// <summary>
        /// Maps each company key to its company; the development key maps to GENERIC.
        /// </summary>
        internal static readonly IList<sKey> CompanyKeys = new ReadOnlyCollection<sKey>(new List<sKey>
            { 
                new sKey () { key = COMPANY_KEY_DEVELOPMENT,    companyID = eCompany.GENERIC },
                new sKey () { key = COMPANY_KEY_GALMERIA,            companyID = eCompany.GALMERIA },
                new sKey () { key = COMPANY_KEY_NIGHTOUT,       companyID = eCompany.NIGHTOUT },
            });

        /// <summary>
        /// 6679 (0x1a17) is the USB VID for Belmerex VERSION 0
        /// </summary>
        public const ushort USB_VID_BELMEREX = 6679;

        // bit spec in PID for version
        public const byte PidV1VersionBitIndex = 12;
        /// <summary>
        /// Version occupies bits 12-15 of the PID, mask 0xF000.
        /// </summary>
        public const ushort PidV1VersionBitMask = (0xF << PidV1VersionBitIndex);

        // bit spec in PID for product
        public const byte PidV1ProductBitIndex = 7;
        /// <summary>
        /// Product occupies bits 7-11, mask 0x0F80.
        /// </summary>
        public const ushort PidV1ProductBitMask = (0x1F << PidV1ProductBitIndex);

        // bit spec in PID for company
        public const byte PidV1CompanyIdBitIndex = 4;
        /// <summary>
        /// Company occupies bits 4-6, mask 0x0070, so at most 8 company ids fit.
        /// </summary>
        public const ushort PidV1CompanyBitMask = (0x7 << PidV1CompanyIdBitIndex);

        // bit spec in PID for brand
        public const byte PidV1BrandIdBitIndex = 0;
        /// <summary>
        /// Brand occupies bits 0-3, mask 0x000F, so at most 16 brands per company fit.
        /// </summary>
        public const ushort PidV1BrandBitMask = (0xF << PidV1BrandIdBitIndex);

        /// <summary>
        /// Lookups use First, so order matters: for a duplicate smartPidMap or oemId the earlier
        /// entry wins. Map 0 and oemId 0 resolve to the Generic row, never the GALMERIA/Generic
        /// row, and oemId 0 matches Generic before the NightOut Brand A row.
        /// </summary>
        private static sOem[] OemBrands = new sOem[]
        {
            new sOem(){ smartPidMap = (0 << 8) | 0, oemId = 0,     company = new sNameId(){ name = "Generic",   id = (int)eCompany.GENERIC},    brand = new sNameId (){ name = "Generic",     id = (int)eCompany.GENERIC}},
            new sOem(){ smartPidMap = (0 << 8) | 0, oemId = 0,     company = new sNameId(){ name = "GALMERIA",       id = (int)eCompany.GALMERIA},        brand = new sNameId (){ name = "Generic",     id = (int)eCompany.GENERIC}},
            new sOem(){ smartPidMap = (1 << 8) | 1, oemId = 1,     company = new sNameId(){ name = "GALMERIA",       id = (int)eCompany.GALMERIA},        brand = new sNameId (){ name = "Belmerex",      id = (int)eGalmeriaBrands.BELMEREX}},
            
            new sOem(){ smartPidMap = (1 << 8) | 5, oemId = 129,   company = new sNameId(){ name = "GALMERIA",       id = (int)eCompany.GALMERIA},        brand = new sNameId (){ name = "KIND",        id = (int)eGalmeriaBrands.KIND}},
            new sOem(){ smartPidMap = (1 << 8) | 6, oemId = 137,   company = new sNameId(){ name = "GALMERIA",       id = (int)eCompany.GALMERIA},        brand = new sNameId (){ name = "WELTENOR",         id = (int)eGalmeriaBrands.WELTENOR}},
            new sOem(){ smartPidMap = (1 << 8) | 2, oemId = 8,     company = new sNameId(){ name = "GALMERIA",       id = (int)eCompany.GALMERIA},        brand = new sNameId (){ name = "Belverio",    id = (int)eGalmeriaBrands.BELVERIO}},
            new sOem(){ smartPidMap = (1 << 8) | 3, oemId = 9,     company = new sNameId(){ name = "GALMERIA",       id = (int)eCompany.GALMERIA},        brand = new sNameId (){ name = "Belverio Private",    id = (int)eGalmeriaBrands.BELVERIO_PRIVATE}},
            new sOem(){ smartPidMap = (1 << 8) | 4, oemId = 15,    company = new sNameId(){ name = "GALMERIA",       id = (int)eCompany.GALMERIA},        brand = new sNameId (){ name = "Sonic",       id = (int)eGalmeriaBrands.SONIC}},
            new sOem(){ smartPidMap = (1 << 8) | 7, oemId = 32,    company = new sNameId(){ name = "GALMERIA",       id = (int)eCompany.GALMERIA},        brand = new sNameId (){ name = "Cumulus",     id = (int)eGalmeriaBrands.CUMULUS}},

            new sOem(){ smartPidMap = (1 << 8) | 8, oemId = 139,   company = new sNameId(){ name = "GALMERIA",       id = (int)eCompany.GALMERIA},        brand = new sNameId (){ name = "Telriria",    id = (int)eGalmeriaBrands.TELRIRIA}},

            new sOem(){ smartPidMap = (2 << 8) | 1, oemId = 0,     company = new sNameId(){ name = "NightOut",  id = (int)eCompany.NIGHTOUT},   brand = new sNameId () { name = "Brand A",     id = (int)eNightOutBrands.BRAND_A}},
            new sOem(){ smartPidMap = (2 << 8) | 2, oemId = 1,     company = new sNameId(){ name = "NightOut",  id = (int)eCompany.NIGHTOUT},   brand = new sNameId () { name = "Brand B",     id = (int)eNightOutBrands.BRAND_B}},
            new sOem(){ smartPidMap = (2 << 8) | 3, oemId = 8,     company = new sNameId(){ name = "NightOut",  id = (int)eCompany.NIGHTOUT},   brand = new sNameId () { name = "Brand C",     id = (int)eNightOutBrands.BRAND_C}},
        };

        public enum eCompany
        {
            GENERIC             = 0,
            GALMERIA                 = 1,
            NIGHTOUT            = 2,
        }

        private enum eGalmeriaBrands
        {
            GENERIC             = 0,
            BELMEREX              = 1,
            BELVERIO            = 2,
            BELVERIO_PRIVATE    = 3,
            SONIC               = 4,
            KIND                = 5,
            WELTENOR                 = 6,
            CUMULUS             = 7,
            TELRIRIA            = 8,
        }

        public enum eNightOutBrands
        {
            GENERIC             = 0,
            BRAND_A             = 1,
            BRAND_B             = 2,
            BRAND_C             = 3,
        }

        /// <summary>
        /// True when any table row has this company and brand id. Brand ids overlap between
        /// companies, so the company must match too.
        /// </summary>
        public static bool CheckCompanyBrandPair(eCompany Company, int Brand)
        {
            return OemBrands.ToList().Exists(d => { return (d.company.id == (int)Company && d.brand.id == Brand); });
        }

        /// <summary>
        /// Decode the PID contents for smart USB VID 11910 device
        /// </summary>
        /// <param name="Ver">Describes smart pid fields (if not a smart pid enable 0 is returned)</param>
        /// <param name="Company">In a smart pid this reflects company id eCompany.{GENERIC|NIGHTOUT|GALMERIA}, GALMERIA has a brandId OEM specific</param>
        /// <param name="Product">In a smart pid this reflects the "board" type of product (exclusuve for each company)</param>
        /// <param name="Brand">In a smart pid this reflects the brand - only used for GALMERIA OEM/Company so far</param>
        /// <returns>true if smart pid, false if not a valid smart pid</returns>
        public static bool DecodeSmartPid(ushort Vid, ushort Pid, out int Ver, out eCompany Company, out int Product, out int Brand)
        {
            bool rc = false;

            // Outputs from decode 
            Ver = 0;
            // Company -1, product -1 and brand -1 mean the fields were not decoded.
            Company = eCompany.GENERIC - 1;
            Product = - 1;
            Brand = -1;

            // Every PID under this VID is accepted as GALMERIA without decoding fields, leaving
            // Ver at 0.
            if (Vid == USB_VID_BELMEREX)
            {
                // Check for non-smart pid - known vid and non-smart pid 
                Company = eCompany.GALMERIA;
                rc = true;
            }
            else if ( Vid == USB_VID_EVBETIX_HEARING )
            {
                // device is predefined as an EVBETIX Hearing vid - check to see it is a valid OEM/Brand Smart Pid 
                int version = (Pid & PidV1VersionBitMask) >> PidV1VersionBitIndex;

                // Only layout version 1 is decoded; any other version under this VID returns
                // false.
                if (version == 1)
                {
                    Ver = 1;
                    // Example: PID 0x1092 gives version 1, product 1, company 1 (GALMERIA) and
                    // brand 2.
                    Product = (Pid & PidV1ProductBitMask) >> PidV1ProductBitIndex;
                    Company = (eCompany) ((Pid & PidV1CompanyBitMask) >> PidV1CompanyIdBitIndex);
                    Brand = ((Pid & PidV1BrandBitMask) >> PidV1BrandIdBitIndex);
                    rc = true;
                }
            }

            return rc;
        }

        public static bool GetVidAndPidFromPath(string path, out ushort UsbVendor, out ushort UsbProduct)
        {
            string vendorId = string.Empty;
            string productId = string.Empty;
            UsbVendor = UsbProduct = 0;

            // Case sensitive and lowercase only, so paths must be lowered first or uppercase hex
            // ids will not match.
            Match match = Regex.Match(path, @"vid_([0-9a-f]+)&pid_([0-9a-f]+)");
            if (match.Success)
            {
                vendorId = match.Groups[1].Value;
                productId = match.Groups[2].Value;

                // Parse results are ignored: a value too large for ushort leaves 0, while the
                // method still returns true.
                ushort.TryParse(vendorId, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out UsbVendor);
				ushort.TryParse(productId, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out UsbProduct);

                return true;
            }

            return false;
        }

        public static int? GetSmartPidOemId(string DevicePath)
        {
            int? oemMap = null;
            int? result = null;
            
            ushort usbVendor, usbProduct;
            eCompany Company;
            int Product;
            int Brand;
            int Ver;

            // Determine VID & PID from device path and get OEM for smart pid
            // if the PID/VIV is valid and registered
            GetVidAndPidFromPath(DevicePath, out usbVendor, out usbProduct);
            if (DecodeSmartPid(usbVendor, usbProduct, out Ver, out Company, out Product, out Brand))
            {
                // Builds the same key as sOem.smartPidMap, for example GALMERIA brand 4 gives
                // 0x104.
                oemMap = ((int)Company << 8) | Brand;

                // No matching table row leaves the result null instead of throwing.
                try
                {
                    // A Belmerex VID decodes as company 1, brand -1, so its map becomes -1 and
                    // never matches a row.
                    result = OemBrands.First(d => { return d.smartPidMap == (oemMap ?? 0); }).oemId;
                }
                catch { }
            }

            return result;
        }

        public static void GetCompanyBrandOem(ICosmosDevice Device, out string Company, out string Brand, out int OemId)
        {
            ushort usbVendor, usbProduct;

            Company = String.Empty;
            Brand = String.Empty;

            // Determine VID & PID from device path
            string devicePath;
            Device.GetDevicePath(out devicePath);

            GetVidAndPidFromPath(devicePath, out usbVendor, out usbProduct);
           
            // Belmerex devices carry their OEM id on the device itself rather than in the PID.
            if (usbVendor == USB_VID_BELMEREX)
            {
                // old method - use Belmerex OemID to determine the value

                int oem;
                
                Device.GetOemId(out oem);

                OemId = oem;

                try
                {
                    // The first row with this OEM id wins, so OEM 0 always resolves to
                    // Generic/Generic.
                    sOem matchedOem = OemBrands.First(d => { return d.oemId == oem; });

                    Brand = matchedOem.brand.name;
                    Company = matchedOem.company.name;
                }
                catch
                {
                    // OEM ID was not available - use a generic GALMERIA
                    Company = Enum.GetName(typeof(eCompany), eCompany.GALMERIA);
                    Brand = "Unknown";
                }
            }
            else
            {
                // not an Belmerex Vid - use the SmartPid information
                OemId = -1;
                // OemId is -1 for non-Belmerex devices; Company and Brand stay null when the PID
                // is not a smart PID.
                GetCompanyAndBrandFromPID(usbVendor, usbProduct, out Company, out Brand); 
            }
        }

        /// <summary>
        /// Use VID/PID if it's a smartpid (11910 VID)
        /// </summary>
        /// <param name="Vid">Device VID</param>
        /// <param name="Pid">Device PID</param>
        /// <param name="Company">non-null if determined - returns the name of the Company from the PID information</param>
        /// <param name="Brand">non-null if determined - returns the name of the Brand from the PID information</param>
        private static void GetCompanyAndBrandFromPID(ushort Vid, ushort Pid, out string Company, out string Brand)
        {
            eCompany company;
            int brand;

            Company = null;
            Brand = null;

            int v, p;
            if (DecodeSmartPid(Vid, Pid, out v, out company, out p, out brand))
            {
                try
                {
                    // Matches on company and brand ids rather than smartPidMap, so an unknown pair
                    // falls to the catch below.
                    sOem pid = OemBrands.First(d => { return d.company.id == (int)company && d.brand.id == brand; });
                    Brand = pid.brand.name;
                    Company = pid.company.name;
                }
                catch
                {
                    // String match for company or brand wasn't found
                    Company = company.ToString();

                    // if Company = GALMERIA or Generic, or a brand is given, then brand is just set to the brand value (from the PID) 
                    // else we set the brand as undefined this Company (-1)
                    if (company == eCompany.GENERIC || company == eCompany.GALMERIA || brand != 0)
                    {
                        Brand = brand.ToString();
                    }
                    else
                    {
                        Brand = "-1";
                    }
                }
            }
        }

        #region Internal Types
        private struct sNameId
        {
            public string name;
            public int id;
        }

        private struct sOem
        {
            /// <summary>
            /// Smart PID presents a map contained within the PID so we can determine OEM
            /// Map =  CompanyId << 8 | BrandId.
            /// </summary>
            public int smartPidMap;
            
            /// <summary>
            /// Standard belmerex oemId
            /// </summary>
            public int oemId;
            public sNameId company;
            public sNameId brand;
        }

        internal struct sKey
        {
            public string key;
            public eCompany companyID;
        };
        #endregion
    }
}
