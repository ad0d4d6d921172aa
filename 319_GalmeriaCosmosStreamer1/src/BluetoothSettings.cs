/*
 * Parses a package's persistent-store settings file into BluetoothSetting key/word pairs, and
 * builds the device-name setting from a friendly name. LoadKnownBluetoothSettings must run first:
 * it fills the reserved-key set that the file parser refuses and that GetFriendlyNameSetting
 * requires. Package faults throw StreamerFirmwareUpgradePackageException.
 */
namespace Galmeria.Cosmos.Streamer1
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// The Bluetooth module settings of a package: a CSR persistent-store file (".psr": lines
    /// "&amp;KEY = WORD WORD ...", hex, "//" comments), plus the module's device name.
    /// </summary>
    internal class BluetoothSettings
    {
        /// <summary>PSKEY_DEVICE_NAME: the name the module shows, one character per word.</summary>
        public const int DeviceNameKey = 0x0108;

        /// <summary>
        /// Keys reserved for generated settings. While the set is empty, the file check refuses no
        /// key.
        /// </summary>
        private readonly HashSet<int> knownKeys = new HashSet<int>();

        public void LoadKnownBluetoothSettings()
        {
            // Clearing first means repeated calls leave exactly the device-name key.
            this.knownKeys.Clear();
            this.knownKeys.Add(DeviceNameKey);
        }

        public IEnumerable<BluetoothSetting> LoadBluetoothSettings(FileInfo file)
        {
            if (!file.Exists)
            {
                throw new StreamerFirmwareUpgradePackageException("Bluetooth settings not found: " + file.FullName);
            }
            var settings = new List<BluetoothSetting>();
            foreach (string raw in File.ReadAllLines(file.FullName))
            {
                string line = raw;
                // Everything from the first "//" onward is dropped, so "&02BF = 0001 // x" becomes
                // "&02BF = 0001". Lines that end up empty are skipped.
                int comment = line.IndexOf("//", StringComparison.Ordinal);
                if (comment >= 0)
                {
                    line = line.Substring(0, comment);
                }
                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                string[] parts = line.Split('=');
                // A line needs exactly one '=' and a '&' before the key. Any other non-empty line
                // aborts the whole load.
                if (parts.Length != 2 || !parts[0].Trim().StartsWith("&", StringComparison.Ordinal))
                {
                    throw new StreamerFirmwareUpgradePackageException("Bad Bluetooth settings line: " + raw);
                }
                // HexNumber allows surrounding spaces but no 0x prefix, so "&02BF" gives key
                // 0x02BF (703). A non-hex key makes int.Parse throw FormatException.
                int key = int.Parse(parts[0].Trim().Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                if (this.knownKeys.Contains(key))
                {
                    throw new StreamerFirmwareUpgradePackageException("Bluetooth setting &" + key.ToString("X4") + " is set from the package's StreamerFriendlyName");
                }
                // Words are split on spaces or tabs with empty entries removed, so " 0001  0002"
                // gives [1, 2] and an empty right side gives no words.
                int[] values = parts[1].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(v => int.Parse(v, NumberStyles.HexNumber, CultureInfo.InvariantCulture)).ToArray();
                settings.Add(new BluetoothSetting(key, values));
            }
            return settings;
        }

        public BluetoothSetting GetFriendlyNameSetting(string friendlyName)
        {
            if (!this.knownKeys.Contains(DeviceNameKey))
            {
                throw new InvalidOperationException("Known Bluetooth settings are not loaded");
            }
            // Each UTF-16 character becomes one word, so "Ab" gives [0x41, 0x62].
            return new BluetoothSetting(DeviceNameKey, friendlyName.Select(c => (int)c).ToArray());
        }
    }

    public class Streamer1FirmwareUpgradeFlowException : Exception
    {
        public Streamer1FirmwareUpgradeFlowException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    public class StreamerFirmwareUpgradePackageException : Exception
    {
        public StreamerFirmwareUpgradePackageException(string message)
            : base(message)
        {
        }
    }
}
