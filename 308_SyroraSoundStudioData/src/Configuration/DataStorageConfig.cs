/*
 * Reads the application configuration section named dataStorage and exposes the three package file
 * names it must contain. GetConfig asks ConfigurationManager for the section. When the section is
 * absent, GetConfig logs the failure at debug level and throws ConfigurationErrorsException, so
 * callers get either a section or an exception, never null. The packages element maps its
 * appDataFileName, userDataFileName and coreContentFileName attributes to string properties
 * through the ConfigurationElement indexer.
 */
using System.Configuration;
using Syrora.SoundStudio.Logging;

namespace Syrora.SoundStudio.Data.Configuration
{
	public class DataStorageConfig : ConfigurationSection
	{
		private const string DataStorageSectionName = "dataStorage";
		private const string PackagesPropertyName = "packages";

		private static readonly Logger<DataStorageConfig> Logger = new NLogLogger<DataStorageConfig>();

		/// <summary>
		/// Because this is required, loading the section fails when the packages element is
		/// missing.
		/// </summary>
		[ConfigurationProperty(PackagesPropertyName, IsRequired = true)]
		public PackagesElement Packages
		{
			get { return (PackagesElement)this[PackagesPropertyName]; }
			set { this[PackagesPropertyName] = value; }
		}

		public static DataStorageConfig GetConfig()
		{
			object section = ConfigurationManager.GetSection(DataStorageSectionName);
			if (section == null)
			{
				const string MethodName = nameof(DataStorageConfig) + "." + nameof(GetConfig);
				string errorMessage = DataStorageSectionName + " configuration section not found";

				Logger.Debug(MethodName, errorMessage);

				throw new ConfigurationErrorsException(errorMessage);
			}

			// The cast assumes the section is declared with this type. A section registered with
			// another type makes it throw InvalidCastException.
			return (DataStorageConfig)section;
		}
	}

	public class PackagesElement : ConfigurationElement
	{
		private const string AppDataPackageFileNamePropertyName = "appDataFileName";
		private const string UserDataPackageFileNamePropertyName = "userDataFileName";
		private const string CoreContentPackageFileNamePropertyName = "coreContentFileName";

		/// <summary>
		/// Each file name attribute is required, so a packages element missing any of the three
		/// fails validation when the section loads.
		/// </summary>
		[ConfigurationProperty(AppDataPackageFileNamePropertyName, IsRequired = true)]
		public string AppDataPackageFileName
		{
			get { return (string)this[AppDataPackageFileNamePropertyName]; }
			set { this[AppDataPackageFileNamePropertyName] = value; }
		}


		[ConfigurationProperty(UserDataPackageFileNamePropertyName, IsRequired = true)]
		public string UserDataPackageFileName
		{
			get { return (string)this[UserDataPackageFileNamePropertyName]; }
			set { this[UserDataPackageFileNamePropertyName] = value; }
		}

		[ConfigurationProperty(CoreContentPackageFileNamePropertyName, IsRequired = true)]
		public string CoreContentPackageFileName
		{
			get { return (string)this[CoreContentPackageFileNamePropertyName]; }
			set { this[CoreContentPackageFileNamePropertyName] = value; }
		}
	}
}
