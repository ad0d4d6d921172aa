/*
 * Reads and writes the splash screen settings XML file, placed in the folder named by the
 * CommonApplicationData app setting, or beside the assembly when that setting is empty or absent.
 */
namespace Galmeria.Phoenix.Application.ApplicationCore
{
    using System.Configuration;
    using System.IO;
    using System.Xml.Linq;

    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// Implementation of the splash screen settings file.
    /// </summary>
    [Export(typeof(ISplashScreenSettingsFile), IsSingleton = true)]
    public class SplashScreenSettingsFile : ISplashScreenSettingsFile
    {
        private const string SettingsFileName = "SplashScreenSettings.xml";

        /// <inheritdoc />
        public XDocument LoadFile()
        {
            var filePath = GetSettingsFilePath();
            if (File.Exists(filePath))
            {
                return XDocument.Load(filePath);
            }

            // A missing file gives null rather than an exception; errors from XDocument.Load still
            // propagate.
            return null;
        }

        /// <inheritdoc />
        public void SaveFile(XDocument input)
        {
            var filePath = GetSettingsFilePath();
            // A null document is ignored and nothing is written.
            if (input != null)
            {
                input.Save(filePath);
            }
        }

        private static string GetSettingsFilePath()
        {
            string commonApplicationData = ConfigurationManager.AppSettings["CommonApplicationData"];
            if (!string.IsNullOrEmpty(commonApplicationData))
            {
                // The file name is appended to the configured folder; the folder itself is not
                // created here.
                return Path.Combine(commonApplicationData, SettingsFileName);
            }

            // Fallback, when no config-input is given.
            return Path.Combine(Path.GetDirectoryName(typeof(SplashScreenSettingsFile).Assembly.Location), SettingsFileName);
        }
    }
}
