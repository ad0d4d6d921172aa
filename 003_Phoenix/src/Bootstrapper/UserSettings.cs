using System.IO;
using System.Xml.Serialization;

namespace Phoenix.Bootstrapper
{
    [XmlRoot("Configuration")]
    public class UserSettings
    {
        public string? LicenseCode { get; set; }

        public string TargetPath { get; set; }

        public string? SelectedMarket { get; set; }

        /// <summary>
        /// For this and the other nullable bool, an absent element leaves null, so "not saved"
        /// stays distinct from false.
        /// </summary>
        public bool? InstallSoundStudio { get; set; }

        public bool? InstallSoftwareUpdater { get; set; }

        /// <summary>
        /// Accepts only a non-empty, rooted path with valid characters whose drive reports free
        /// space; any exception, such as an unready drive, counts as invalid.
        /// </summary>
        public static bool ValidateDirectory(string dir)
        {
            try
            {
                if (string.IsNullOrEmpty(dir))
                    return false;
                if (dir.IndexOfAny(Path.GetInvalidPathChars()) != -1)
                    return false;
                if (!Path.IsPathRooted(dir))
                    return false;

                // Forward slashes are turned into backslashes before the path is resolved to find
                // its drive.
                dir = dir.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

                DriveInfo driveInfo = new(new DirectoryInfo(dir).FullName);

                return driveInfo.AvailableFreeSpace > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Static method to get an instance of the Configuration file
        /// This method can be used to load a saved Configuration.
        /// This is the method you will likely call most often
        /// </summary>
        /// <param name="path">a path to the Configuration XML file</param>
        /// <returns>Configuration object</returns>
        public static UserSettings Load(string path)
        {
            XmlSerializer x = new(typeof(UserSettings));
            using (TextReader reader = new StreamReader(path))
            {
                // Throws if the file is missing or is not XML with a Configuration root.
                return (UserSettings)x.Deserialize(reader)!;
            }
        }
    }
}
