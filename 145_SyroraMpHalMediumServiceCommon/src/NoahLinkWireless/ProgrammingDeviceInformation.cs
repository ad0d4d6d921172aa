using System;

namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless
{
    /// <summary>
    /// Class for holding information about Noahlink_Wireless Programming Device
    /// </summary>
    public class ProgrammingDeviceInformation
    {
        /// <summary>
        /// Gets the device firmware version number
        /// </summary>
        internal Version FirmwareVersionNumber { get; }

        /// <summary>
        /// Gets the serial number of the device
        /// </summary>
        internal string SerialNumber { get; }

        /// <summary>
        /// Gets the hardware version of the device
        /// </summary>
        internal string HardwareVersion { get; }

        /// <summary>
        /// Gets the type of hardware that the device is of.
        /// </summary>
        internal string HardwareType { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgrammingDeviceInformation"/> class.
        /// </summary>
        /// <param name="firmwareVersionNumber">Full programming device firmware version string</param>
        /// <param name="serialNumber">Programming device serial number</param>
        /// <param name="hardwareVersion">Programming device hardware version</param>
        /// <param name="hardwareType">Programming device hardware type</param>
        public ProgrammingDeviceInformation(
            Version firmwareVersionNumber,
            string serialNumber,
            string hardwareVersion,
            string hardwareType)
        {
            // Constructed from the dongle's reported values. Only HardwareVersion is read by the
            // controller, and a null value appears as null in the detection result.
            this.FirmwareVersionNumber = firmwareVersionNumber;
            this.SerialNumber = serialNumber;
            this.HardwareVersion = hardwareVersion;
            this.HardwareType = hardwareType;
        }
    }
}
