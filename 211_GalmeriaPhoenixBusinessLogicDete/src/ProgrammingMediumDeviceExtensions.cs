/*
 * Converts between the hardware layer's ProgrammingMedium and the domain's
 * ProgrammingMediumDevice, and writes a ProgrammingMedium to the debug log. The reverse conversion
 * upper-cases the medium type to look it up in MediumHelper, then copies the capability and
 * firmware fields. It then fills serial number, firmware, hardware and DLL versions and the
 * outdated, high-speed and USB flags from the MediumProperties dictionary, using defaults for
 * missing entries. QuickScanImplementation relies on the null return to skip unknown mediums.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    using System;
    using System.Globalization;
    using System.Linq;

    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.MediumDetection;

    public static class ProgrammingMediumDeviceExtensions
    {
        /// <summary>
        /// The forward conversion copies only firmware version, name and medium type. The type is
        /// turned back into its name string through MediumNameMapper.
        /// </summary>
        public static ProgrammingMedium ToProgrammingMedium(this ProgrammingMediumDevice programmingMediumDevice)
        {
            var programmingMedium = new ProgrammingMedium
            {
                FirmwareVersion = programmingMediumDevice.FirmwareVersion,
                Name = programmingMediumDevice.MediumName,
                MediumType = MediumHelper.MediumNameMapper[programmingMediumDevice.CommunicationMediumDescription.Medium]
            };

            return programmingMedium;
        }

        public static ProgrammingMediumDevice? ToProgrammingMediumDevice(this ProgrammingMedium programmingMedium)
        {
            // Upper-casing with the invariant culture makes the lookup independent of the case of
            // MediumType.
            var mediumType = programmingMedium.MediumType.ToUpper(CultureInfo.InvariantCulture);
            if (!MediumHelper.MediumTypeToCommunicationMediumMapping.ContainsKey(mediumType))
            {
                return null;
            }

            // The initial flag values are FirmwareOutdated false, IsHighSpeed true and IsUsb true.
            // They survive only when there is no property dictionary; otherwise the code below
            // recomputes them.
            var programmingMediumDevice = new ProgrammingMediumDevice
            {
                MediumName = programmingMedium.Name,
                CommunicationMediumDescription = new CommunicationMediumDescription
                {
                    SupportsWiredConnection = programmingMedium.SupportsWiredProgramming,
                    SupportsWirelessConnection = programmingMedium.SupportsWirelessProgramming,
                    Medium = MediumHelper.MediumTypeToCommunicationMediumMapping[mediumType]
                },
                FirmwareUpgradeNeeded = programmingMedium.CanBeUpgraded,
                AvailableFirmwareVersion = programmingMedium.AvailableFirmwareVersion,
                AvailabilityStatus = programmingMedium.AvailabilityStatus,
                FirmwareOutdated = false,
                IsHighSpeed = true,
                IsUsb = true
            };

            // Map MediumProperties
            if (programmingMedium.MediumProperties == null)
            {
                // Without properties the four strings become empty and the flags keep their
                // initial values, so IsUsb stays true here. With a dictionary that lacks a "USB"
                // entry, IsUsb becomes false.
                programmingMediumDevice.SerialNumber = string.Empty;
                programmingMediumDevice.FirmwareVersion = string.Empty;
                programmingMediumDevice.HardwareVersion = string.Empty;
                programmingMediumDevice.DLLVersion = string.Empty;
                return programmingMediumDevice;
            }

            // A missing key makes SingleOrDefault return a default pair whose Value is null, which
            // becomes an empty string.
            programmingMediumDevice.SerialNumber = programmingMedium.MediumProperties
                .SingleOrDefault(mp => mp.Key == MediumProperty.SerialNo.ToString()).Value ?? string.Empty;

            // The serial number falls back to the SerialNumber key only when the SerialNo key gave
            // nothing.
            if (string.IsNullOrEmpty(programmingMediumDevice.SerialNumber))
            {
                programmingMediumDevice.SerialNumber = programmingMedium.MediumProperties
                    .SingleOrDefault(mp => mp.Key == MediumProperty.SerialNumber.ToString()).Value ?? string.Empty;
            }

            programmingMediumDevice.FirmwareVersion = programmingMedium.MediumProperties
                .SingleOrDefault(mp => mp.Key == MediumProperty.FirmwareVersion.ToString()).Value ?? string.Empty;

            programmingMediumDevice.HardwareVersion = programmingMedium.MediumProperties
                .SingleOrDefault(mp => mp.Key == MediumProperty.HardwareVersion.ToString()).Value ?? string.Empty;

            programmingMediumDevice.DLLVersion = programmingMedium.MediumProperties
                .SingleOrDefault(mp => mp.Key == MediumProperty.DllVersion.ToString()).Value ?? string.Empty;

            var firmwareOutdatedPropertyValue = programmingMedium.MediumProperties.SingleOrDefault(
                mp => mp.Key == MediumProperty.MediumFirmwareOutdated.ToString()).Value;

            // bool.TryParse ignores case, so "true" or "FALSE" is used. Any other text leaves
            // FirmwareOutdated false.
            if ((!string.IsNullOrEmpty(firmwareOutdatedPropertyValue))
                && (bool.TryParse(firmwareOutdatedPropertyValue, out var isFirmwareOutdated)))
            {
                programmingMediumDevice.FirmwareOutdated = isFirmwareOutdated;
            }

            programmingMedium.MediumProperties.TryGetValue("HighSpeed", out var highSpeed);
            // A missing or empty HighSpeed entry counts as true; only a non-empty value other than
            // "true" in any case, such as "no", gives false.
            var highSpeedBool = string.IsNullOrEmpty(highSpeed) ||
                                string.Equals(highSpeed, "true", StringComparison.CurrentCultureIgnoreCase);
            programmingMediumDevice.IsHighSpeed = highSpeedBool;

            programmingMedium.MediumProperties.TryGetValue("USB", out var usb);
            // Unlike HighSpeed, a missing or empty USB entry counts as false.
            programmingMediumDevice.IsUsb = !string.IsNullOrEmpty(usb) &&
                                            string.Equals(usb, "true", StringComparison.CurrentCultureIgnoreCase);

            return programmingMediumDevice;
        }

        /// <summary>
        /// Does nothing unless a logger is given with debug enabled. It then logs each property on
        /// its own line, followed by one summary line.
        /// </summary>
        public static void LogMedium(this ProgrammingMedium programmingMedium, string title, ILogging? logging)
        {
            if ((logging is null) || (!logging.IsDebugEnabled))
            {
                return;
            }

            if (programmingMedium.MediumProperties != null!)
            {
                foreach (var mediumProperty in programmingMedium.MediumProperties)
                {
                    logging.Debug(
                        "MediumProperties: key:{0}, value:{1}",
                        mediumProperty.Key,
                        mediumProperty.Value);
                }
            }

            // Missing values appear as empty text in the summary. The hardware version comes from
            // the property dictionary, not from a field.
            const string NullString = "";
            string hardwareVersion;
            if (programmingMedium.MediumProperties != null!)
            {
                hardwareVersion = programmingMedium.MediumProperties.ContainsKey(MediumProperty.HardwareVersion.ToString())
                    ? programmingMedium.MediumProperties[MediumProperty.HardwareVersion.ToString()]
                    : NullString;
            }
            else
            {
                hardwareVersion = NullString;
            }

            var mediumString = title + ": "
                + "MediumType= " + (programmingMedium.MediumType ?? NullString)
                + ", Name= " + programmingMedium.Name
                + ", FirmwareVersion= " + (programmingMedium.FirmwareVersion ?? NullString)
                + ", HardwareVersion= " + hardwareVersion
                + ", AvailabilityStatus= " + programmingMedium.AvailabilityStatus.ToString()
                + ", AvailableFirmwareVersion= " + (programmingMedium.AvailableFirmwareVersion ?? NullString)
                + ", SupportsWiredProgramming= " + programmingMedium.SupportsWiredProgramming.ToString()
                + ", SupportsWirelessProgramming= " + programmingMedium.SupportsWirelessProgramming.ToString()
                + ", ConnectionString= " + (programmingMedium.ConnectionString ?? NullString);

            logging.Debug(mediumString);
        }
    }
}
