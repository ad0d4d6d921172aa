using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MediumService.Windows
{
    /// <summary>
    /// Utility functions facilitating USB access, independently of the underlying protocol.
    /// </summary>
    public static class UsbMediumInfo
    {
        /// <summary>
        /// Regular expression to extract the product ID from the WMI device ID.
        /// </summary>
        private static readonly Regex usbPidRegex = new Regex("PID_[0-9A-F]*", RegexOptions.IgnoreCase);

        /// <summary>
        /// Regular expression to extract the vendor ID from the WMI device ID.
        /// </summary>
        private static readonly Regex usbVidRegex = new Regex("VID_[0-9A-F]*", RegexOptions.IgnoreCase);

        /// <summary>
        /// Array of devices that are Programming Mediums.
        /// </summary>
        private static readonly ProgrammingMediumInfo[] knownProgrammingMediums =
        {
            new ProgrammingMediumInfo { VID = "VID_0C4E", PID = "PID_0030", Name = "ExpressLink", ProgrammingMediumType = "ExpressLink", SupportsWireless = false },
            new ProgrammingMediumInfo { VID = "VID_0C33", PID = "PID_0012", Name = "Hipro", ProgrammingMediumType = "Hipro", SupportsWireless = false },
            new ProgrammingMediumInfo { VID = "VID_16F0", PID = "PID_0003", Name = "NoahLinkWireless", ProgrammingMediumType = "NoahLinkWireless", SupportsWireless = true },
            new ProgrammingMediumInfo { VID = "VID_1366", PID = "PID_0101", Name = "JLink", ProgrammingMediumType = "JLink", SupportsWireless = false }
        };

        /// <summary>
        /// Gets the available programming mediums.
        /// </summary>
        public static IEnumerable<ProgrammingMediumInfo> AvailableProgrammingMediums => GetKnownUsbDevices(true);

        /// <summary>
        /// Gets the WMI class name of a USB device.
        /// </summary>
        public const string UsbDeviceType = "Win32_PnPEntity";

        /// <summary>
        /// Gets the array of programming mediums known to the MedSrv implementation.
        /// </summary>
        public static IEnumerable<ProgrammingMediumInfo> KnownProgrammingMediums => knownProgrammingMediums;

        /// <summary>
        /// Gets a regular expression to extract the product ID from the WMI device ID.
        /// </summary>
        public static Regex UsbProductIdRegularExpression => usbPidRegex;

        /// <summary>
        /// Gets a regular expression to extract the vendor ID from the WMI device ID.
        /// </summary>
        public static Regex UsbVendorIdRegularExpression => usbVidRegex;

        /// <summary>
        /// Calls the given callback handler for every known programming medium found in the system.
        /// </summary>
        /// <param name="mediumDetectionCallbackHandler">The medium detection callback handler.</param>
        /// <param name="onlyOneOfEachDevice">If true, this will only callback once for each device type.</param>
        /// <param name="logger">The logger to log errors to.</param>
        public static void ScanUsbDevices(IMediumDetectionCallbackHandler mediumDetectionCallbackHandler, bool onlyOneOfEachDevice, ILogger logger)
        {
            // A null handler returns before WMI is queried, so no scan runs and no exception is
            // thrown.
            if (mediumDetectionCallbackHandler == null)
            {
                return;
            }

            // A WMI failure surfaces here as MediumException and ends the scan before any
            // callback.
            foreach (ProgrammingMediumInfo pmi in GetKnownUsbDevices(onlyOneOfEachDevice, logger))
            {
                // Example: a Hipro entry gives "name=Hipro;".
                string details = string.Format(System.Globalization.CultureInfo.InvariantCulture, "name={0};", pmi.Name);

                if (logger != null)
                {
                    logger.Debug(() => FormattableString.Invariant($"Scan callback USB device {pmi.Name} {pmi.VID}."), "ScanUsbDevices");
                }

                // The wired flag is always the negation of SupportsWireless.
                mediumDetectionCallbackHandler.MediumDetected(
                    pmi.Name,
                    pmi.ProgrammingMediumType,
                    pmi.SupportsWireless,
                    !pmi.SupportsWireless,
                    details,
                    null);
            }
        }

        /// <summary>
        /// Gets the known USB devices that are used for programming mediums.
        /// </summary>
        /// <param name="onlyOneOfEachDevice">If true, then only scan for one device of each kind.</param>
        /// <param name="logger">The logger to log errors to.</param>
        /// <returns>An enumeration of programming mediums.</returns>
        /// <exception cref="MediumException">
        /// The WMI class underlying this method has failed, thus probably because WMI security does not allow the service 
        /// to read the device information. 
        /// </exception>
        private static IEnumerable<ProgrammingMediumInfo> GetKnownUsbDevices(bool onlyOneOfEachDevice, ILogger logger = null)
        {
            // Keys join the matched PID and VID, e.g. "PID_0012VID_0C33", so one key stands for
            // one device kind; when every device is wanted, the device ID is the key instead.
            Dictionary<string, ProgrammingMediumInfo> foundUsbDevices = new();
            try
            {
                // The path becomes \\<machine name>\root\CIMV2. Connection failures are
                // ManagementExceptions and reach the catch below.
                ManagementScope scope = PrepareScope(Environment.MachineName, PrepareOptions(), "\\root\\CIMV2");

                using ManagementObjectSearcher searcher = new(scope, new ObjectQuery("Select * From Win32_PnPEntity Where DeviceID LIKE '%USB\\\\VID%'"));
                using ManagementObjectCollection collection = searcher.Get();
                // The query returns only PnP entities whose DeviceID contains "USB\VID".
                foreach (ManagementObject device in collection)
                {
                    // These start non-null so the error log below has text even if reading a
                    // property throws.
                    string deviceId = string.Empty;
                    string deviceFriendlyName = string.Empty;
                    try
                    {
                        deviceId = device.GetPropertyValue("DeviceID") as string;
                        deviceFriendlyName = device.GetPropertyValue("Name") as string;
                        if (deviceId == null)
                        {
                            // The "null" placeholder keeps Regex.Match from receiving null and
                            // gives the log readable text.
                            deviceId = "null";
                        }

                        if (deviceFriendlyName == null)
                        {
                            deviceFriendlyName = "null";
                        }

                        // The match value, e.g. "PID_0012", is compared as-is with the table
                        // entries. The regex ignores case, but that comparison does not.
                        Match matchPid = usbPidRegex.Match(deviceId);
                        if (!matchPid.Success)
                        {
                            continue;
                        }

                        Match matchVid = usbVidRegex.Match(deviceId);
                        if (!matchVid.Success)
                        {
                            continue;
                        }

                        // The order is PID then VID. Any code building the same key must follow
                        // it.
                        string mediumKey = matchPid.Value + matchVid.Value;
                        if (onlyOneOfEachDevice && foundUsbDevices.ContainsKey(mediumKey))
                        {
                            // We don't wish to callback for already found medium, so we skip it.
                            continue;
                        }

                        // A copy is returned so that setting IsAvailable never changes the shared
                        // static table. Unknown devices give null and are skipped.
                        ProgrammingMediumInfo foundUsbDevice = knownProgrammingMediums
                            .Where(pm => pm.VID == matchVid.Value && pm.PID == matchPid.Value)
                            .Select(pm => new ProgrammingMediumInfo
                            {
                                VID = pm.VID,
                                PID = pm.PID,
                                Name = pm.Name,
                                ProgrammingMediumType = pm.ProgrammingMediumType,
                                SupportsWireless = pm.SupportsWireless
                            }).FirstOrDefault();

                        if (foundUsbDevice != null)
                        {
                            if (logger != null)
                            {
                                logger.Debug(() => FormattableString.Invariant($"Found USB device {foundUsbDevice.Name} ({mediumKey}). Detect all devices of identical type: {!onlyOneOfEachDevice}"), "GetKnownUsbDevices");
                            }

                            foundUsbDevice.IsAvailable = true;
                            foundUsbDevices.Add(onlyOneOfEachDevice ? mediumKey : deviceId, foundUsbDevice);
                        }
                    }
                    catch (Exception ex)
                    {
                        // One failing device is logged and skipped so the rest of the scan
                        // continues.
                        if (logger != null)
                        {
                            logger.Error(FormattableString.Invariant($"Getting known USB device failed for {deviceFriendlyName} ({deviceId})."), ex, "GetKnownUsbDevices");
                        }
                    }
                }
            }
            catch (ManagementException exc)
            {
                if (logger != null)
                {
                    logger.Error("WMI class Win32_PnPEntity is Invalid. This can be caused by insufficient privileges in WMI security. " + exc.ErrorInformation, exc, "GetKnownUsbDevices");
                }

                // Only ManagementException is translated. Errors from single devices are already
                // handled in the loop.
                throw new MediumException(ErrorId.MediumError, false, "Invalid WMI Class Win32_PnPEntity", exc);
            }

            // Empty when no known device is plugged in.
            return foundUsbDevices.Values;
        }

        /// <summary>
        /// Prepares the management options with impersonate permission.
        /// </summary>
        /// <returns>The management connection options with appropriate settings.</returns>
        private static ConnectionOptions PrepareOptions()
        {
            // Impersonate with privileges enabled lets the query run under the caller's identity.
            // If WMI security refuses it, the ManagementException path is taken.
            ConnectionOptions options = new()
            {
                Impersonation = ImpersonationLevel.Impersonate,
                Authentication = AuthenticationLevel.Default,
                EnablePrivileges = true
            };

            return options;
        }

        /// <summary>
        /// Prepares the management scope.
        /// </summary>
        /// <param name="machineName">Name of the machine.</param>
        /// <param name="options">The management connection options.</param>
        /// <param name="path">The path to the WMI namespace.</param>
        /// <returns>An open management scope for WMI queries.</returns>
        private static ManagementScope PrepareScope(string machineName, ConnectionOptions options, string path)
        {
            ManagementScope scope = new()
            {
                Path = new ManagementPath(@"\\" + machineName + path),
                Options = options
            };

            // Connecting here means a failure shows up at scope creation rather than at the first
            // query.
            scope.Connect();
            return scope;
        }
    }
}
