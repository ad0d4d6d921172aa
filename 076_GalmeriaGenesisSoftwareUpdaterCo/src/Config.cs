/*
 * Derives the updater's names, folders and server addresses from two inputs: the FittingDataDir
 * app setting and the brand read from ManufacturerInfo.xml. Paths build on CompanyProgramData, the
 * parent of FittingDataDir, and the brand comes from a lazily loaded ManufacturerConfig. The
 * static readonly fields are computed once, when the class is first used, so they keep the brand
 * found at that moment, while properties such as CompanyName are evaluated again on every read.
 * LookupWebserver prefers a signed URL from webserverconfig.xml and otherwise picks one by brand.
 */
#region

using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Galmeria.Genesis.SoftwareUpdater.Common;
using Galmeria.Genesis.SoftwareUpdater.Common.SignVerification;

#endregion

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
	public static class Config
	{
		/// <summary>
		/// If FittingDataDir is unset, ManufacturerInfoPath is relative, so this checks a file
		/// under the current directory.
		/// </summary>
		public static bool HasManufacturerPath => File.Exists(ManufacturerInfoPath);

		

		/// <summary>
		/// Example: FittingDataDir "C:\Data\Brand X\Fitting" with brand "Brand X" gives
		/// "C:\Data\Brand X\BrandXUpdater".
		/// </summary>
		public static readonly string ApplicationUpdaterFolder = Path.Combine(CompanyProgramData,
			string.Format(CultureInfo.InvariantCulture, "{0}Updater", CompanyNameWithoutSpace));

		/// <summary>
		/// Spaces are removed here but kept in DownloadServiceName. For "Belmerex Medical" this
		/// gives "BelmerexMedicalUpdaterService" and "Belmerex MedicalDownloadService".
		/// </summary>
		public static readonly string UpdaterServiceName = string.Format(CultureInfo.InvariantCulture, "{0}UpdaterService",
			CompanyNameWithoutSpace);


		public static readonly string DownloadServiceName = string.Format(CultureInfo.InvariantCulture, "{0}DownloadService",
			CompanyName);

		/// <summary>
		/// This description and BitsJobName must equal what FindGenesisUpdaterJobs compares, and
		/// they include the brand. Jobs created under another brand are therefore not found.
		/// </summary>
		public static readonly string BitsJobDescription =
			string.Format(CultureInfo.InvariantCulture, "Download of files for the {0} Updater", CompanyName);

		public static readonly string BitsJobName = string.Format(CultureInfo.InvariantCulture, "{0} Updater Download Job",
			CompanyName);

		public static readonly string DownloaderClientPortName =
			string.Format(CultureInfo.InvariantCulture, "{0}_downloader_client", CompanyName);

		public static readonly string DownloaderServerPortName =
			string.Format(CultureInfo.InvariantCulture, "{0}_downloader_service", CompanyName);

		/// <summary>
		/// Keeps the brand's spaces, unlike the folder name in ApplicationUpdaterFolder.
		/// </summary>
		public static readonly string UpdaterApplicationName =
			string.Format(CultureInfo.InvariantCulture, "{0}Updater", CompanyName);
		/// <summary>
		/// Passed to XmlSerializer.Serialize by UpdateManifest, declaring the prefix "um" for
		/// XmlNamespace.
		/// </summary>
		private static readonly XmlSerializerNamespaces softwareUpdaterNamespaces =
			new(new XmlQualifiedName[]
			{
				new ("um", XmlNamespace)
			});

		/// <summary>
		/// Built on first read from the ManufacturerInfoPath of that moment and cached afterwards.
		/// If the file is missing, the object holds no document and every value falls back to its
		/// default.
		/// </summary>
		public static ManufacturerConfig ManufacturerConfig
		{
			get
			{
				if (manufacturerConfig == null)
				{
					manufacturerConfig = new ManufacturerConfig(ManufacturerInfoPath);
				}
                  
                return manufacturerConfig;
			}
		}
		private static ManufacturerConfig manufacturerConfig;

        public static string FittingDataDir()
		{
			return ConfigurationManager.AppSettings["FittingDataDir"];
		}

		public static string FittingInstallDir()
		{
			return ConfigurationManager.AppSettings["FittingInstallDir"];
		}

		public static string CompanyProgramData
		{
			get
			{
				var fittingDataDir = FittingDataDir();
				if (string.IsNullOrEmpty(fittingDataDir))
					return string.Empty;
				// Example: "C:\Data\Brand X\Fitting" gives "C:\Data\Brand X".
				return Directory.GetParent(fittingDataDir).ToString();
			}
		}
		/// <summary>
		/// Empty when there is no file or no Brand element. Every derived name then keeps only its
		/// fixed part, e.g. UpdaterServiceName becomes "UpdaterService".
		/// </summary>
		public static string CompanyName => ManufacturerConfig?.InstalledBrand ?? string.Empty;
		public static string CompanyNameWithoutSpace => CompanyName.Replace(" ", "");
        
        /// <summary>
        /// With an empty CompanyProgramData, Path.Combine gives the relative path
        /// "Common\ManufacturerInfo.xml".
        /// </summary>
        public static string ManufacturerInfoPath => Path.Combine(CompanyProgramData, "Common", ManufacturerInfoFileName);

        public static XmlSerializerNamespaces SoftwareUpdaterNamespaces => softwareUpdaterNamespaces;

		/// <summary>
		/// Tries the installed default language first, then the current UI culture's IETF tag, then
		/// DefaultLanguage. Each candidate is used only if the CultureInfo constructor accepts it.
		/// </summary>
		public static string LoadSelectedLanguage()
		{
			var lang = CheckLanguage(ManufacturerConfig.InstalledDefaultLanguage);
			lang ??= CheckLanguage(CultureInfo.CurrentUICulture.IetfLanguageTag);

			lang ??= DefaultLanguage;

			return lang;
		}

		/// <summary>
		/// Returns null for a null or empty name and for names that CultureInfo rejects; rejected
		/// names are logged.
		/// </summary>
		private static string CheckLanguage(string lang)
		{
			if (string.IsNullOrEmpty(lang))
				return null;

			try
			{
				_ = new CultureInfo(lang);
				return lang;
			}
			catch
			{
				LogHandler.Instance.AddInformation("Cannot load language " + lang);
			}

			return null;
		}

		public static string ApplicationVersionFileName => "ApplicationVersion.xml";
		
		private static string ManufacturerInfoFileName => "ManufacturerInfo.xml";
		private const string preferencesFilename = "preferences.xml";
		private const string webserverConfigFilename = "webserverconfig.xml";
		private const string installFilesFolder = "InstallFiles";
		private const string updateManifestFilename = "updatemanifest.xml";
		public static string CurrentStateFile => Path.Combine(ApplicationUpdaterFolder, currentStateFile);
		private const string currentStateFile = "currentstate.xml";
		private const string collectorServiceName = "UpdateWebService.svc";

        public const string XmlNamespace = "http://www.vendor.example/xml/2012/06/25/updatemanifest.xsd";
		
        public const double RecurringDownloadCheckInterval = 300000;
        public const string DefaultLanguage = "en-GB";

		/// <summary>
		/// A URL from the file is used only when it loaded and its signature verified. Otherwise
		/// the brand is matched exactly and case-sensitively, and any other brand, including an
		/// empty one, falls to the default branch.
		/// </summary>
		public static string LookupWebserver()
		{
            var url = GetWebserverUrlFromFile();
			if (url != null)
            {
                return url;
            }
			
			switch (CompanyName)
			{
				case "Belverio":
					return "https://updater.brand-one.example";
				case "Belmerex":
					return "https://updater.brand-two.example";
				case "Belmerex Medical":
					return "https://updater2.brand-three.example";
				case "Zentevik LanmeRix":
					return "https://updater.brand-four.example";
				default:
					return "https://thisServerDoesNotExist.com";
			}
		}

		/// <summary>
		/// Same exact brand match as LookupWebserver. Unknown brands get an empty name.
		/// </summary>
		public static string LookupApplicationName()
		{
			switch (CompanyName)
			{
				case "Belverio":
					return "Oasis NXT Updater";
				case "Belmerex":
					return "Genie Updater";
				case "Belmerex Medical":
					return "Belmerex Medical Updater";
				case "Zentevik LanmeRix":
					return "LanmeRix Updater";
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// FromFile raises PreferencesException both for an unreadable file and for a failed
		/// signature check. Both are logged here and give null, so the brand table is used. Other
		/// exception types propagate.
		/// </summary>
		private static string GetWebserverUrlFromFile()
		{
			try
			{
				return WebserverConfig.FromFile(WebserverConfigFileName)?.WebServerUrl;
			}
			catch (PreferencesException pe)
			{
				LogHandler.Instance.AddError(LogLevel.Level1Error, "Error loading Preferences file - default preferences are used instead.", pe);
			}

			return null;
		}

		/// <summary>
		/// Joins the server address, "/" and the service file name. A server address that already
		/// ends in "/" gives a doubled slash.
		/// </summary>
		public static string CollectorServiceUrl => string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}",
			LookupWebserver(), "/", collectorServiceName);

		public static string InstallFilesFolder => Path.Combine(ApplicationUpdaterFolder, installFilesFolder);

		public static string PreferencesFileName => Path.Combine(ApplicationUpdaterFolder, preferencesFilename);

		public static string WebserverConfigFileName => Path.Combine(ApplicationUpdaterFolder, webserverConfigFilename);

		public static string UpdateManifestFileName => Path.Combine(InstallFilesFolder, updateManifestFilename);
	}
}
