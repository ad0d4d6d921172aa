/*
 * Immutable record of how the application was launched for Office, with all fields set once
 * through the constructor. The extractor fills it with empty strings for standalone runs and with
 * "Unknown" for any detail it could not read.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    public class OfficeSystemInformation
    {
        public string OfficeApplicationName { get; }
        public string OfficeLauncher { get; }
        public string OfficeProductVersion { get; }
        public string OfficeFileVersion { get; }
        public string OfficeLanguage { get; }

        public OfficeSystemInformation(string officeApplicationName, string officeLauncher, string officeProductVersion, string officeFileVersion,
            string officeLanguage)
        {
            OfficeApplicationName = officeApplicationName;
            OfficeLauncher = officeLauncher;
            OfficeProductVersion = officeProductVersion;
            OfficeFileVersion = officeFileVersion;
            OfficeLanguage = officeLanguage;
        }
    }
}
