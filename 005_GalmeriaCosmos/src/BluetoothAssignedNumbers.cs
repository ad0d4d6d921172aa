/*
 * Holds Bluetooth assigned numbers as enums: 16-bit company identifiers, each with a display name
 * in a Description attribute that System.ComponentModel can read, and one-byte advertising data
 * type codes.
 */
using System.ComponentModel;

namespace Galmeria.Cosmos
{
    public static class BluetoothAssignedNumbers
    {
        /// <summary>
        /// The ushort base matches the 16-bit width of a company identifier.
        /// </summary>
        public enum CompanyIdentifiers : ushort
        {
            [Description("Apple, Inc.")]
            Apple                   = 0x004C,
            [Description("RivieraWaves S.A.S")]
            RivieraWaves            = 0x0060,
            [Description("Example Audiology Group A/S")]
            WilliamSyroraHolding    = 0x0107,
        }

        /// <summary>
        /// Each value is the type byte of one advertising data structure. They fit the byte adType
        /// parameter of IBLEMaster.AddAdvReportFilterAsync after a cast. Members are grouped by
        /// meaning, not sorted, so 0x1F sits between 0x14 and 0x15.
        /// </summary>
        public enum GAP : byte
        {
            Flags                           = 0x01,
            Incomplete16BitServiceUuid      = 0x02,
            Complete16BitServiceUuid        = 0x03,
            Incomplete32BitServiceUuid      = 0x04,
            Complete32BitServiceUuid        = 0x05,
            Incomplete128BitServiceUuid     = 0x06,
            Complete128BitServiceUuid       = 0x07,
            ShortenedLocalName              = 0x08,
            CompleteLocalName               = 0x09,
            TxPowerLevel                    = 0x0A,
            ClassOfDevice                   = 0x0D,
            DeviceID                        = 0x10,
            SlaveConnectionIntervalRange    = 0x12,
            ServiceSolicitation16BitUuids   = 0x14,
            ServiceSolicitation32BitUuids   = 0x1F,
            ServiceSolicitation128BitUuids  = 0x15,
            ServiceData16BitUuid            = 0x16,
            ServiceData32BitUuid            = 0x20,
            ServiceData128BitUuid           = 0x21,
            PublicTargetAddress             = 0x17,
            RandomTargetAddress             = 0x18,
            Appearance                      = 0x19,
            AdvertisingInterval             = 0x1A,
            LEDeviceAddress                 = 0x1B,
            LERole                          = 0x1C,
            ManufacturerSpecific            = 0xFF,
        }
    }
}
