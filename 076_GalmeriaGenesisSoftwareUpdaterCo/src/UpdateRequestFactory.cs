/*
 * Builds the UpdateRequest for the update service from configuration, the OS version string and a
 * scan of installed products. CreateUpdateRequest calls GetInstalledSoftware, which looks in each
 * immediate subfolder of the company program-data folder for the application version file and
 * turns its four ProductVersion nodes into an InstalledSoftware through ParseVersionPart.
 */
using System;
using System.Linq;
using System.Xml.XPath;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

#pragma warning disable 1591

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
	/// <summary>
	/// Factory implementation for creating an UpdateRequest object
	/// </summary>
	public static class UpdateRequestFactory
	{
		/// <summary>
		/// Creates the update request.
		/// </summary>
		public static UpdateRequest CreateUpdateRequest()
		{
			// ClientId, OEM and Locale are not set here, so they stay Guid.Empty and null.
			UpdateRequest request = new UpdateRequest
			{
				RequestVersion = 2,
				Customer = Config.ManufacturerConfig.InstalledCustomer,
				Software = GetInstalledSoftware(),
				OS = Environment.OSVersion.VersionString,
				Market = Config.ManufacturerConfig.InstalledMarket,
				Manufacturer = Config.CompanyName,
			};
			return request;

		}

		/// <summary>
		/// Gets the current installed software version.
		/// </summary>
		/// <exception cref="CorruptedInstallationFilesException">No updateable application  is installed.</exception>
		private static List<InstalledSoftware> GetInstalledSoftware()
		{
			List<InstalledSoftware> returnValue = new List<InstalledSoftware>();
			// A missing company folder makes GetDirectories throw; subfolders without the version
			// file are skipped.
			DirectoryInfo[] companyProductFoldersInstalled = new DirectoryInfo(Config.CompanyProgramData).GetDirectories();
			foreach (DirectoryInfo productDir in companyProductFoldersInstalled)
			{
				string xmlVersionPath = Path.Combine(productDir.FullName, Config.ApplicationVersionFileName);
				if (File.Exists(xmlVersionPath))
				{
					XPathNavigator xpnav = new XPathDocument(xmlVersionPath).CreateNavigator();
					// All four ProductVersion nodes must exist, since SelectSingleNode returns
					// null for a missing one and reading Value then throws.
					returnValue.Add(new InstalledSoftware()
                    {
                        Name = productDir.Name,
                        Major = ParseVersionPart(xpnav.SelectSingleNode("//ProductVersion/Major").Value),
                        Minor = ParseVersionPart(xpnav.SelectSingleNode("//ProductVersion/Minor").Value),
                        Build = ParseVersionPart(xpnav.SelectSingleNode("//ProductVersion/Build").Value),
                        Revision = ParseVersionPart(xpnav.SelectSingleNode("//ProductVersion/Revision").Value)
                    });
				}
			}
			// No product found is an error, not an empty request.
			if (!returnValue.Any())
			{
				throw new CorruptedInstallationFilesException("No updateable applications installed.");
			}
			return returnValue;
		}

		private static int ParseVersionPart(string versionPart)
		{
			// Empty text gives 0; "12" gives 12; "1.2" throws FormatException.
			return string.IsNullOrEmpty(versionPart) ? 0 : int.Parse(versionPart, CultureInfo.InvariantCulture);
		}
	}
}
