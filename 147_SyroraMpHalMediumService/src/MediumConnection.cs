/*
 * Parses a semicolon-separated list of key=value pairs into a dictionary and typed properties
 * describing a medium connection. The constructor normalizes keys to trimmed upper case and values
 * to trimmed text, then copies each recognized key into its property, leaving properties of absent
 * keys at null, or 0 for Port. Most values stay strings; only PORT, KNOWNDEVICES and
 * DETECTIONTIMEOUT are converted. The parameterless constructor sets nothing, so
 * ConnectionProperties is null on such an instance.
 */
namespace Syrora.MpHal.MediumService
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    public class MediumConnection
    {
        /// <summary>
        /// Comma separator for the KNOWNDEVICES value; being public, it can be reused outside this
        /// class.
        /// </summary>
        public static readonly string[] KnownDevicesSeparator = new[] { "," };
        private static readonly char[] paramSplitSemiColon = new char[]{ ';' };
       
        public MediumConnection()
        {
        }

        public MediumConnection(string connectionId)
        {
            // A null connectionId throws NullReferenceException. Parts whose split on '=' does not
            // give exactly two pieces are dropped, so "flag" and "url=a=b" vanish, while "Port="
            // keeps an empty value. Keys equal after trimming and upper-casing, such as
            // "name=a;NAME=b", make ToDictionary throw ArgumentException. Example: " Name = HI
            // ;port=12" gives NAME mapped to "HI" and PORT mapped to "12".
            this.ConnectionProperties = connectionId.Split(paramSplitSemiColon, StringSplitOptions.RemoveEmptyEntries)
                                                            .Select(p => p.Split('='))
                                                            .Where(p => 2 == p.Length)
                                                            .ToDictionary(
                                                            p => p.ElementAt(0).Trim().ToUpperInvariant(),
                                                            p => p.ElementAt(1).Trim());

            if (this.ConnectionProperties.TryGetValue("NAME", out string name))
            {
                this.MediumName = name;
            }

            if (this.ConnectionProperties.TryGetValue("PROTOCOL", out string protocol))
            {
                this.DesiredProtocol = protocol;
            }

            if (this.ConnectionProperties.TryGetValue("PORT", out string port))
            {
                // ulong.Parse throws FormatException for an empty or non-numeric value and
                // OverflowException for negatives or values above ulong.MaxValue; without the key
                // Port stays 0.
                this.Port = ulong.Parse(port, CultureInfo.InvariantCulture);
            }

            if (this.ConnectionProperties.TryGetValue("SERIALNO", out string serialNumber))
            {
                this.SerialNumber = serialNumber;
            }

            if (this.ConnectionProperties.TryGetValue("DEVICEID", out string deviceId))
            {
                this.DeviceId = deviceId;
            }

            if (this.ConnectionProperties.TryGetValue("EDITION", out string edition))
            {
                this.Edition = edition;
            }

            // Commas split the list and empty items are removed, but items are not trimmed, so
            // "a,,b" gives ["a","b"] and "a, b" gives ["a"," b"].
            if (this.ConnectionProperties.TryGetValue("KNOWNDEVICES", out string knownDevices))
            {
                // KnownDevices
                this.KnownDevices = knownDevices.Split(KnownDevicesSeparator, StringSplitOptions.RemoveEmptyEntries).ToArray();
            }

            // This and the later string settings are copied verbatim with no parsing, so whatever
            // reads them must interpret text such as "true" or "1" itself.
            if (this.ConnectionProperties.TryGetValue("ENABLEBONDWHILEDETECTING", out string enableBondWhileDetecting))
            {
                // EnableBondWhileDetecting
                this.EnableBondWhileDetecting = enableBondWhileDetecting;
            }

            if (this.ConnectionProperties.TryGetValue("DELAYEDDISCONNECT", out string delayedDisconnect))
            {
                // DelayedDisconnect
                this.DelayedDisconnect = delayedDisconnect;
            }

            if (this.ConnectionProperties.TryGetValue("MAXCONNECTIONS", out string maxConnections))
            {
                // MaxConnections
                this.MaxConnections = maxConnections;
            }

            if (this.ConnectionProperties.TryGetValue("BONDRELEASETIMEOUT", out string bondReleaseTimeout))
            {
                // BondReleaseTimeout
                this.BondReleaseTimeout = bondReleaseTimeout;
            }

            if (this.ConnectionProperties.TryGetValue("CONNECTIONANDRETRYTIMEOUT", out string connectionAndRetryTimeout))
            {
                // ConnectionAndRetryTimeout
                this.ConnectionAndRetryTimeout = connectionAndRetryTimeout;
            }

            if (this.ConnectionProperties.TryGetValue("DETECTIONTIMEOUT", out string detectionTimeout))
            {
                // Get detectionTimeout as Int
                this.DetectionTimeout = null;
                // int.TryParse uses the current culture and leaves DetectionTimeout null for text
                // such as "" or "5s"; "30" gives 30.
                if (int.TryParse(detectionTimeout, out int timeoutState))
                {
                    this.DetectionTimeout = timeoutState;
                }
            }

            if (this.ConnectionProperties.TryGetValue("ISPARALLELEXECUTIONENABLED", out string isParallelExecutionEnabled))
            {
                // IsParallelExecutionEnabled
                this.IsParallelExecutionEnabled = isParallelExecutionEnabled;
            }

            if (this.ConnectionProperties.TryGetValue("ISMISSINGRELEASEPACKAGEFLOWENABLED", out string isMissingReleasePackageFlowEnabled))
            {
                // IsMissingReleasePackageFlowEnabled
                this.IsMissingReleasePackageFlowEnabled = isMissingReleasePackageFlowEnabled;
            }

            if (this.ConnectionProperties.TryGetValue("EMULATORSPECIFICSESSIONID", out string emulatorSpecificSessionId))
            {
                // EmulatorSpecificSessionId
                this.EmulatorSpecificSessionId = emulatorSpecificSessionId;
            }

            if (this.ConnectionProperties.TryGetValue("EMULATORSERVICEADDRESS", out string emulatorServiceAddress))
            {
                this.EmulatorServiceAddress = emulatorServiceAddress;
            }
        }

        public string MediumName { get; }

        public ulong Port { get; }

        public string SerialNumber { get; }

        public string DeviceId { get; }

        public string Edition { get; }

        public string[] KnownDevices { get; }

        public string EnableBondWhileDetecting { get; }

        public string DelayedDisconnect { get; }

        public string IsMissingReleasePackageFlowEnabled { get; }

        public string EmulatorSpecificSessionId { get; }

        public string EmulatorServiceAddress { get; }

        public string MaxConnections { get; }

        public string BondReleaseTimeout { get; }

        public string ConnectionAndRetryTimeout { get; }

        public int? DetectionTimeout { get; }

        public string IsParallelExecutionEnabled { get; }

        public string DesiredProtocol { get; }

        /// <summary>
        /// Holds every well-formed pair under its upper-case key, including keys that have no
        /// dedicated property.
        /// </summary>
        public IReadOnlyDictionary<string, string> ConnectionProperties { get; }
    }
}
