/*
 * Holds the UUID strings of four characteristics; AllValues lists all four in declaration order
 * for callers that need to handle the whole set at once.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MediumService
{
    public static class GalmeriaBondingServiceCharacteristic
    {
        public const string BondedDeviceInfoAccessCommand = "6EFAB52E-3002-4764-9430-016CEF4DFC87";
        public const string BondedDeviceInfo              = "34DFC7CB-5252-430B-BA6D-DF2FE87914E7";
        public const string PairingState                  = "EBEE6F69-70B6-4BB9-B13B-9BA84953C233";
        public const string DeviceTypeInput               = "62DCC92F-59C2-4228-9A11-C85F18773530";
        
        public static IReadOnlyList<string> AllValues { get; } = new[]
        {
            BondedDeviceInfoAccessCommand,
            BondedDeviceInfo,
            PairingState,
            DeviceTypeInput
        };
    }
}
