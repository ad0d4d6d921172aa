/*
 * Parses a package descriptor in which each line holds a key and a value, and loads the images and
 * Bluetooth settings it names from the descriptor's directory. The package is rejected unless
 * every required entry is present. After a successful check, the streamer friendly name is
 * appended to the Bluetooth settings so it travels with them. Failures surface as
 * ArgumentException or InvalidDataException, which the upgrade code treats as a rejected package.
 * Dispose releases whichever images are disposable.
 */
namespace Galmeria.Cosmos.Streamer1
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using Galmeria.Cosmos;

    /// <summary>
    /// Instances are made only through Load, since the constructor is private.
    /// </summary>
    internal class UpgradePackage : IDisposable
    {
        private UpgradePackage()
        {
        }

        public IBluetoothFirmwareImage BluetoothImage { get; set; }

        public IStreamerFirmwareImage UpgraderImage { get; set; }

        public IStreamerFirmwareImage StreamerImage { get; set; }

        public IEnumerable<BluetoothSetting> BluetoothSettings { get; set; }

        public string PackageName { get; set; }

        public Version BluetoothVersion { get; set; }

        // This is a bit of a hack so that we can store the friendly name in the
        // same data type as the bluetooth module settings. This results in a
        // generic message packing the name, some other data would just likely
        // need to be handled separately.
        private string friendlyName;
        public string FriendlyName
        {
            get
            {
                return this.friendlyName;
            }

            set
            {
                // The limit applies to the trimmed value from Load, so a 21-character name throws
                // and the package is rejected.
                if (value.Length > 20)
                {
                    throw new InvalidDataException(string.Format(
                        CultureInfo.InvariantCulture,
                        "StreamerFriendlyName must be no more than 20 characters, Value = {0}, Length = {1}",
                        value,
                        value.Length));
                }

                this.friendlyName = value;
            }
        }

        /// <summary>
        /// Checks only that some line set each required member, without inspecting contents, so any
        /// missing key makes this false.
        /// </summary>
        public bool VerifyPackage()
        {
            if (this.BluetoothImage == null)
            {
                return false;
            }

            if (this.UpgraderImage == null)
            {
                return false;
            }

            if (this.StreamerImage == null)
            {
                return false;
            }

            if (this.BluetoothSettings == null)
            {
                return false;
            }

            if (this.PackageName == null)
            {
                return false;
            }

            if (this.BluetoothVersion == null)
            {
                return false;
            }

            if (this.FriendlyName == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removes every double-quote character, so "Demo" becomes Demo.
        /// </summary>
        private static string RemoveApostrophes(string str)
        {
            return str.Replace("\"", string.Empty);
        }

        /// <summary>
        /// A missing file becomes an ArgumentException that wraps FileNotFoundException.
        /// IndexOutOfRangeException from a short line and any ArgumentException are rewrapped the
        /// same way, while InvalidDataException passes through unchanged.
        /// </summary>
        public static UpgradePackage Load(FileInfo file, BluetoothSettings bluetoothSettings)
        {
            try
            {
                if (File.Exists(file.FullName))
                {
                    var lines = File.ReadAllLines(file.FullName);
                    return Load(lines, file.DirectoryName, bluetoothSettings);
                }

                throw new ArgumentException("Package is invalid", new FileNotFoundException("Cannot find package file", file.FullName));
            }
            catch (IndexOutOfRangeException e)
            {
                throw new ArgumentException("Package is invalid", e);
            }
            catch (ArgumentException e)
            {
                throw new ArgumentException("Package is invalid", e);
            }
        }

        // According to the prototype code, this is a brittle method of loading the required info
        private static UpgradePackage Load(string[] fileLines, string path, BluetoothSettings bluetoothSettings)
        {
            var package = new UpgradePackage();
            var packageContents = fileLines.Select(line =>
            {
                // Splitting into at most two parts keeps spaces inside the value, so PackageName
                // "My pack" gives key PackageName and value My pack. An empty or key-only line has
                // fewer than two parts and throws IndexOutOfRangeException.
                string[] contentItem = line.Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                return new KeyValuePair<string, string>(contentItem[0], RemoveApostrophes(contentItem[1]));
            });

            // Select is lazy, so parsing errors surface inside this loop. A repeated key
            // overwrites the earlier value, and an unknown key throws InvalidDataException.
            foreach (var contentItem in packageContents)
            {
                switch (contentItem.Key)
                {
                    case "PackageName":
                        package.PackageName = contentItem.Value;
                        break;
                    // The value is trimmed before the setter's 20-character check.
                    case "StreamerFriendlyName":
                        package.FriendlyName = contentItem.Value.Trim();
                        break;
                    // File names are resolved relative to the descriptor's directory.
                    case "StreamerImage":
                        package.StreamerImage = StreamerFirmwareImage.Load(Path.Combine(path, contentItem.Value));
                        break;
                    case "BluetoothUpgrader":
                        package.UpgraderImage = StreamerFirmwareImage.Load(Path.Combine(path, contentItem.Value));
                        break;
                    case "BluetoothImage":
                        package.BluetoothImage = BluetoothFirmwareImage.Load(Path.Combine(path, contentItem.Value));
                        break;
                    case "BluetoothSettings":
                        package.BluetoothSettings = bluetoothSettings.LoadBluetoothSettings(new FileInfo(Path.Combine(path, contentItem.Value)));
                        break;
                    // The value must parse as a System.Version, such as 1.2.3.
                    case "BluetoothVersion":
                        package.BluetoothVersion = new Version(contentItem.Value);
                        break;
                    default:
                        throw new InvalidDataException(string.Format(
                            CultureInfo.InvariantCulture,
                            "Unhandled Package.info keyset [ {0} , {1} ]",
                            contentItem.Key,
                            contentItem.Value));
                }
            }

            // Missing entries throw here, and the public Load rewraps this as ArgumentException.
            // The friendly name is added only after this check, so FriendlyName is known to be
            // set.
            if (!package.VerifyPackage())
            {
                throw new ArgumentException("Package does not contain enough information");
            }
            else
            {
                package.AddFriendlyNameToBluetoothSettings(bluetoothSettings);
                return package;
            }
        }

        // This is a bit of a hack so that we can store the friendly name in the
        // same data type as the bluetooth module settings. This results in a
        // generic message packing the name, some other data would just likely
        // need to be handled separately.
        private void AddFriendlyNameToBluetoothSettings(BluetoothSettings bluetoothSettings)
        {
            var friendlyNameSetting = bluetoothSettings.GetFriendlyNameSetting(this.FriendlyName);
            // BluetoothSettings is only an IEnumerable, so it is copied into a list, the name
            // setting is added at the end, and the property is replaced.
            var settings = this.BluetoothSettings.ToList();
            settings.Add(friendlyNameSetting);
            this.BluetoothSettings = settings;
        }

        /// <summary>
        /// Only images that implement IDisposable are disposed; the null-conditional call skips
        /// null images.
        /// </summary>
        public void Dispose()
        {
            (this.BluetoothImage as IDisposable)?.Dispose();
            (this.UpgraderImage as IDisposable)?.Dispose();
            (this.StreamerImage as IDisposable)?.Dispose();
        }
    }
}
