/*
 * Supplies the identifiers of five device information characteristics in both a 16-bit short form
 * and a full 128-bit form, and picks between them by medium type. The three Get methods return the
 * short form only when the medium type is exactly "iOS" and the full form otherwise, while
 * AllValues and AllValuesFull list all five in each form. Each full string embeds its short form
 * inside the Bluetooth base UUID.
 */
namespace Syrora.MpHal.MediumService
{
    using System.Collections.Generic;

    public static class DeviceInformationServiceCharacteristic
    {
        public const string ManufacturerNameString = "2A29";
        public const string ManufacturerNameStringFull = "00002A29-0000-1000-8000-00805F9B34FB";
        public const string ModelNumberString = "2A24";
        public const string ModelNumberStringFull = "00002A24-0000-1000-8000-00805F9B34FB";
        public const string SerialNumberString = "2A28";
        public const string SerialNumberStringFull = "00002A28-0000-1000-8000-00805F9B34FB";
        public const string HardwareRevisionString = "2A27";
        public const string HardwareRevisionStringFull = "00002A27-0000-1000-8000-00805F9B34FB";
        public const string FirmwareRevisionString = "2A26";
        public const string FirmwareRevisionStringFull = "00002A26-0000-1000-8000-00805F9B34FB";

        public static string GetManufacturerName(string programmingMediumType)
        {
            // The string comparison is ordinal and case-sensitive, so "ios", null or any other
            // value falls through to the full form; for example "ios" returns
            // 00002A29-0000-1000-8000-00805F9B34FB rather than 2A29.
            if (programmingMediumType != "iOS")
            {
                return ManufacturerNameStringFull;
            }

            return ManufacturerNameString;
        }

        public static string GetModelNumberString(string programmingMediumType)
        {
            if (programmingMediumType != "iOS")
            {
                return ModelNumberStringFull;
            }

            return ModelNumberString;
        }

        public static string GetFirmwareRevisionString(string programmingMediumType)
        {
            if (programmingMediumType != "iOS")
            {
                return FirmwareRevisionStringFull;
            }

            return FirmwareRevisionString;
        }

        /// <summary>
        /// Short forms in the same order as AllValuesFull, so an index in one list names the same
        /// characteristic in the other; serial number and hardware revision appear in both lists
        /// although no Get method covers them.
        /// </summary>
        public static IReadOnlyList<string> AllValues { get; } = new[]
        {   
            ManufacturerNameString,
            ModelNumberString,
            SerialNumberString,
            HardwareRevisionString,
            FirmwareRevisionString
        };

        public static IReadOnlyList<string> AllValuesFull { get; } = new[]
        {   
            ManufacturerNameStringFull,
            ModelNumberStringFull,
            SerialNumberStringFull,
            HardwareRevisionStringFull,
            FirmwareRevisionStringFull
        };
    }
}
