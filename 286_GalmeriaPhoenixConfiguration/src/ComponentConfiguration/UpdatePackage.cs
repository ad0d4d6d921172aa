/*
 * Defines the result of a service call, an update package (zip bytes, release notes, version and
 * signing type), and the mutable identification data used to request one. The identification
 * data's Copy duplicates all eleven properties, Equals compares them all, GetHashCode mixes only
 * two of them, and ToString writes one "Name = value" line per property.
 */
using System;
using System.Text;

namespace Galmeria.Phoenix.Configuration.ComponentConfiguration
{
	/// <summary>
	/// Success is 0, so a new ServiceResponse reports Success until Result is set.
	/// </summary>
	public enum ServiceResult
	{
		Success,
		Error
	}

	public class UpdatePackage
	{
		public byte[] ZipData { get; set; }

		public string ReleaseNotes { get; set; }

		public Version ReleasePackageVersion { get; set; }

		public SigningType SigningType { get; set; }
	}

	/// <summary>
	/// Undefined is 0, so a new UpdatePackage has this signing type until it is set.
	/// </summary>
	public enum SigningType
	{
		Undefined = 0,
		Production = 1,
		RnD = 2
	}

	public class UpdatePackageIdentificationData
	{
		public int InternalInstrumentBrand { get; set; }

		public int InternalInstrumentModel { get; set; }

		public int BrandedProductModelVersion { get; set; }

		public int GenericModel { get; set; }

		public int GenericModelVersion { get; set; }

		public int HardwarePlatformConfiguration { get; set; }

		public int HardwarePlatformConfigurationVersion { get; set; }

		public string ApplicationVersion { get; set; }

		public string MarketInfo { get; set; }

		public string PrimaryAppVersion { get; set; }

		public string MaintenanceAppVersion { get; set; }

		/// <summary>
		/// Strings are immutable, so sharing their references still leaves the copy independent of
		/// later changes to either object.
		/// </summary>
		public UpdatePackageIdentificationData Copy()
		{
			return new UpdatePackageIdentificationData
			{
				ApplicationVersion = ApplicationVersion,
				MarketInfo = MarketInfo,
				BrandedProductModelVersion = BrandedProductModelVersion,
				GenericModel = GenericModel,
				GenericModelVersion = GenericModelVersion,
				HardwarePlatformConfiguration = HardwarePlatformConfiguration,
				HardwarePlatformConfigurationVersion = HardwarePlatformConfigurationVersion,
				InternalInstrumentBrand = InternalInstrumentBrand,
				InternalInstrumentModel = InternalInstrumentModel,
				PrimaryAppVersion = PrimaryAppVersion,
				MaintenanceAppVersion = MaintenanceAppVersion
			};
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			// Comparing exact runtime types keeps a derived instance from equaling a base
			// instance, so equality stays symmetric.
			if (obj.GetType() != GetType())
			{
				return false;
			}

			return Equals((UpdatePackageIdentificationData) obj);
		}

		protected bool Equals(UpdatePackageIdentificationData other)
		{
			if (other == null)
			{
				return false;
			}

			// The static string.Equals compares ordinally, treats two nulls as equal, and treats
			// null and empty as different.
			return InternalInstrumentBrand == other.InternalInstrumentBrand && InternalInstrumentModel == other.InternalInstrumentModel && BrandedProductModelVersion == other.BrandedProductModelVersion && GenericModel == other.GenericModel && GenericModelVersion == other.GenericModelVersion && HardwarePlatformConfiguration == other.HardwarePlatformConfiguration && HardwarePlatformConfigurationVersion == other.HardwarePlatformConfigurationVersion && string.Equals(ApplicationVersion, other.ApplicationVersion) && string.Equals(MarketInfo, other.MarketInfo) && string.Equals(PrimaryAppVersion, other.PrimaryAppVersion) && string.Equals(MaintenanceAppVersion, other.MaintenanceAppVersion);
		}

		public override int GetHashCode()
		{
			// Both fields also take part in Equals, so equal objects get equal hashes. For
			// example, model 3 and configuration 5 give (3*397)^5 = 1191^5 = 1186. Changing either
			// field while the object sits in a hash set or dictionary breaks lookup.
			return (InternalInstrumentModel * 397) ^ HardwarePlatformConfiguration;
		}

		public override string ToString()
		{
			// A null string property concatenates as empty, so its line ends right after the
			// equals sign.
			var ret = new StringBuilder();
			ret.AppendLine("InternalInstrumentBrand = " + InternalInstrumentBrand);
			ret.AppendLine("InternalInstrumentModel = " + InternalInstrumentModel);
			ret.AppendLine("BrandedProductModelVersion = " + BrandedProductModelVersion);
			ret.AppendLine("GenericModel = " + GenericModel);
			ret.AppendLine("GenericModelVersion = " + GenericModelVersion);
			ret.AppendLine("HardwarePlatformConfiguration = " + HardwarePlatformConfiguration);
			ret.AppendLine("HardwarePlatformConfigurationVersion = " + HardwarePlatformConfigurationVersion);
			ret.AppendLine("ApplicationVersion = " + ApplicationVersion);
			ret.AppendLine("MarketInfo = " + MarketInfo);
			ret.AppendLine("PrimaryAppVersion = " + PrimaryAppVersion);
			ret.AppendLine("MaintenanceAppVersion = " + MaintenanceAppVersion);

			return ret.ToString();
		}
	}
}
