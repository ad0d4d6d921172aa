/*
 * Holds the identification record for one firmware update package as a flat DataContract of
 * strings, ints, a bool and a Guid, and gives it value semantics. The UpdateUid property strips
 * double quotes from its input and falls back to the string form of Guid.Empty when unset. Copy,
 * Equals, GetHashCode and ToString each walk the same set of public properties, so a property
 * added to the contract must be added to all four, or copies, comparisons and log dumps will leave
 * it out. Equality is by value across every property and treats instances of different runtime
 * types as unequal.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

namespace Galmeria.Phoenix.BusinessLogic.UpgradeSession
{
    [DataContract]
    [SessionDataContract]
    public class UpdatePackageIdentificationData
    {
        /// <summary>
        /// Backing store for UpdateUid; it is null until the setter first runs, and the getter
        /// hides that null from every reader.
        /// </summary>
        private string updateUid;

        /// <summary>
        /// The property, not the field, is the data member, so serialization writes the getter's
        /// result and deserialization runs the setter, cleaning quoted input on the way in and
        /// writing an unset id as the Guid.Empty string.
        /// </summary>
        [DataMember(Order = 10)]
        public string UpdateUid
        {
            // An instance whose id was never set reads, compares and hashes the same as one whose
            // id was set to Guid.Empty's string form.
            get { return this.updateUid ?? Guid.Empty.ToString(); }
            set
            {
                // Removes every double-quote character wherever it appears, so the five characters
                // quote, a, b, c, quote are stored as abc; the value must not be null because
                // Replace is called on it directly.
                string noQuotes = value.Replace("\"", "");
                this.updateUid = noQuotes;
            }
        }

        /// <summary>
        /// The remaining properties are plain auto-properties: strings default to null, ints to 0,
        /// the bool to false and the Guid to Guid.Empty.
        /// </summary>
        [DataMember(Order = 20)] public string UpdatePackageUid { get; set; }

        [DataMember(Order = 30)] public string ProductCategory { get; set; }

        [DataMember(Order = 40)] public int InternalInstrumentBrand { get; set; }

        /// <summary>
        /// UpdatePackageDataExtensions.Key returns this number, so it is the key under which
        /// UpdatePackageDataDict stores and finds a package, and two packages with the same model
        /// share one slot there.
        /// </summary>
        [DataMember(Order = 50)] public int InternalInstrumentModel { get; set; }

        [DataMember(Order = 60)] public int BrandedProductModelVersion { get; set; }

        [DataMember(Order = 70)] public int GenericModel { get; set; }

        [DataMember(Order = 80)] public int GenericModelVersion { get; set; }

        [DataMember(Order = 90)] public int HardwarePlatformConfiguration { get; set; }

        [DataMember(Order = 100)] public int HardwarePlatformConfigurationVersion { get; set; }

        [DataMember(Order = 110)] public string FittingApplicationMinimumVersion { get; set; }

        [DataMember(Order = 120)] public string FittingApplicationVersion { get; set; }

		/// <summary>
		/// Order 121 writes this member between FittingApplicationVersion at 120 and
		/// ReleasePackageVersion at 130.
		/// </summary>
		[DataMember(Order = 121)] public string ApplicationVersion { get; set; }

		[DataMember(Order = 130)] public string ReleasePackageVersion { get; set; }

        [DataMember(Order = 140)] public string FinalImageVersion { get; set; }

        [DataMember(Order = 150)] public string SerialNumber { get; set; }

        [DataMember(Order = 160)] public string MarketInfo { get; set; }

        [DataMember(Order = 170)] public string Scope { get; set; }

        [DataMember(Order = 180)] public string Style { get; set; }

        /// <summary>
        /// Use <see cref="HiBondingListSerializer.BondingListToStringForDatabase"/> to convert the bonding list to a string.
        /// Use <see cref="HiBondingListSerializer.BondingListFromString"/> to convert the bonding list from a string back to a BondList object.
        /// </summary>
        [DataMember(Order = 190)] public string BondingList { get; set; }

        /// <summary>
        /// Use <see cref="HiBondingListRestoreStatusSerializer.BondingListRestoreStatusToStringForDatabase"/> to convert the bonding list restore status to a string.
        /// Use <see cref="HiBondingListRestoreStatusSerializer.BondingListRestoreStatusFromString"/> to convert the bonding list restore status from a string back to a BondingListRestoreStatus object.
        /// </summary>
        [DataMember(Order = 200)] public string BondingListRestoreStatus { get; set; }

        [DataMember(Order = 210)] public string Vent { get; set; }

        [DataMember(Order = 220)] public string ApplicationType { get; set; }

        [DataMember(Order = 230)] public string ReleaseNote { get; set; }

        [DataMember(Order = 240)] public string LanguageTag { get; set; }

        [DataMember(Order = 250)] public string UpdateType { get; set; }

        [DataMember(Order = 270)] public string PrimaryAppVersion { get; set; }

        [DataMember(Order = 280)] public string MaintenanceAppVersion { get; set; }

        [DataMember(Order = 290)] public string ContentType { get; set; }

        [DataMember(Order = 300)] public string UpdateErrorCode { get; set; }

        /// <summary>
        /// A bool data member without EmitDefaultValue = false is written even when false.
        /// </summary>
        [DataMember(Order = 310)] public bool AdditionalUpdatesAvailable { get; set; }

        /// <summary>
        /// Guid is a value type, so an unset token is Guid.Empty rather than null, and Copy and
        /// Equals handle it by value.
        /// </summary>
        [DataMember(Order = 320)] public Guid UpdateToken { get; set; }

        [DataMember(Order = 330)] public string SoftwareRevisionString { get; set; }

        [DataMember(Order = 340)] public string ContentUrl { get; set; }

        /// <summary>
        /// Builds an independent instance by assigning all 34 public properties; each is a string,
        /// int, bool or Guid, so copying the values leaves no shared mutable state.
        /// </summary>
        public UpdatePackageIdentificationData Copy()
        {
            // UpdateUid goes through the getter and then the setter, so a source whose id was
            // never set yields a copy that stores the Guid.Empty string explicitly, and the two
            // still compare equal.
            return new UpdatePackageIdentificationData()
                   {
                       UpdateUid = this.UpdateUid,
                       UpdatePackageUid = this.UpdatePackageUid,
                       FinalImageVersion = this.FinalImageVersion,
                       FittingApplicationMinimumVersion = this.FittingApplicationMinimumVersion,
                       FittingApplicationVersion = this.FittingApplicationVersion,
                       ApplicationVersion = this.ApplicationVersion,
                       MarketInfo = this.MarketInfo,
                       ProductCategory = this.ProductCategory,
                       ReleasePackageVersion = this.ReleasePackageVersion,
                       SerialNumber = this.SerialNumber,
                       Scope = this.Scope,
                       Style = this.Style,
                       BondingListRestoreStatus = this.BondingListRestoreStatus,
                       BondingList = this.BondingList,
                       BrandedProductModelVersion = this.BrandedProductModelVersion,
                       GenericModel = this.GenericModel,
                       GenericModelVersion = this.GenericModelVersion,
                       HardwarePlatformConfiguration = this.HardwarePlatformConfiguration,
                       HardwarePlatformConfigurationVersion = this.HardwarePlatformConfigurationVersion,
                       InternalInstrumentBrand = this.InternalInstrumentBrand,
                       InternalInstrumentModel = this.InternalInstrumentModel,
                       Vent = this.Vent,
                       ApplicationType = this.ApplicationType,
                       ReleaseNote = this.ReleaseNote,
                       LanguageTag = this.LanguageTag,
                       UpdateType = this.UpdateType,
                       PrimaryAppVersion = this.PrimaryAppVersion,
                       MaintenanceAppVersion = this.MaintenanceAppVersion,
                       ContentType = this.ContentType,
                       UpdateErrorCode = this.UpdateErrorCode,
                       AdditionalUpdatesAvailable = this.AdditionalUpdatesAvailable,
                       UpdateToken = this.UpdateToken,
                       SoftwareRevisionString = this.SoftwareRevisionString,
                       ContentUrl = this.ContentUrl,
                   };
        }

        /// <summary>
        /// Value equality: null and objects of any other runtime type are unequal, and a matching
        /// object is compared property by property.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Comparing GetType() results instead of using an is check means a base instance and a
            // derived instance never compare equal in either direction, which keeps Equals
            // symmetric.
            if (obj.GetType() != this.GetType())
            {
                return false;

            }

            // The cast cannot fail here because the check above matched obj's exact runtime type.
            return this.Equals((UpdatePackageIdentificationData)obj);
        }

        /// <summary>
        /// Compares the same 34 properties that Copy assigns; string.Equals is ordinal and treats
        /// two nulls as equal, so an unset string matches another unset string but not an empty
        /// one.
        /// </summary>
        protected bool Equals(UpdatePackageIdentificationData other)
        {
            // The class defines no == operator, so this is a plain reference check against null.
            if (other == null)
            {
                return false;
            }

            // The && chain stops at the first differing property; the order of the terms affects
            // only how soon it stops, never the result.
            return
                string.Equals(this.UpdateUid, other.UpdateUid) &&
                string.Equals(this.UpdatePackageUid, other.UpdatePackageUid) &&
                string.Equals(this.ProductCategory, other.ProductCategory) &&
                this.InternalInstrumentBrand == other.InternalInstrumentBrand &&
                this.InternalInstrumentModel == other.InternalInstrumentModel &&
                this.BrandedProductModelVersion == other.BrandedProductModelVersion &&
                this.GenericModel == other.GenericModel &&
                this.GenericModelVersion == other.GenericModelVersion &&
                this.HardwarePlatformConfiguration == other.HardwarePlatformConfiguration &&
                this.HardwarePlatformConfigurationVersion == other.HardwarePlatformConfigurationVersion &&
                string.Equals(this.FittingApplicationMinimumVersion, other.FittingApplicationMinimumVersion) &&
                string.Equals(this.FittingApplicationVersion, other.FittingApplicationVersion) &&
                string.Equals(this.ApplicationVersion, other.ApplicationVersion) &&
                string.Equals(this.ReleasePackageVersion, other.ReleasePackageVersion) &&
                string.Equals(this.FinalImageVersion, other.FinalImageVersion) &&
                string.Equals(this.SerialNumber, other.SerialNumber) &&
                string.Equals(this.MarketInfo, other.MarketInfo) &&
                string.Equals(this.Scope, other.Scope) &&
                string.Equals(this.Style, other.Style) &&
                string.Equals(this.BondingList, other.BondingList) &&
                string.Equals(this.BondingListRestoreStatus, other.BondingListRestoreStatus) &&
                string.Equals(this.Vent, other.Vent) &&
                string.Equals(this.ApplicationType, other.ApplicationType) &&
                string.Equals(this.ReleaseNote, other.ReleaseNote) &&
                string.Equals(this.LanguageTag, other.LanguageTag) &&
                string.Equals(this.UpdateType, other.UpdateType) &&
                string.Equals(this.PrimaryAppVersion, other.PrimaryAppVersion) &&
                string.Equals(this.MaintenanceAppVersion, other.MaintenanceAppVersion) &&
                string.Equals(this.ContentType, other.ContentType) &&
                string.Equals(this.UpdateErrorCode, other.UpdateErrorCode) &&
                this.AdditionalUpdatesAvailable == other.AdditionalUpdatesAvailable &&
                object.Equals(this.UpdateToken, other.UpdateToken) &&
                string.Equals(this.SoftwareRevisionString, other.SoftwareRevisionString) &&
                string.Equals(this.ContentUrl, other.ContentUrl);
        }

        /// <summary>
        /// Hashes exactly the properties Equals compares, so equal instances get equal hash codes;
        /// adding a property to one method but not the other would break dictionary and set
        /// lookups.
        /// </summary>
        public override int GetHashCode()
        {
            // unchecked lets the repeated multiplication by 397 wrap around on overflow instead of
            // throwing when overflow checking is enabled for the build.
            unchecked
            {
                // Each step multiplies the running value by 397 and XORs in the next property's
                // hash, so order matters: hashes 1 then 2 give 1 * 397 ^ 2 = 399, while 2 then 1
                // give 794 ^ 1 = 795.
                int hashCode = (this.UpdateUid != null ? this.UpdateUid.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.UpdatePackageUid != null ? this.UpdatePackageUid.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.ProductCategory != null ? this.ProductCategory.GetHashCode() : 0);
                // Integer properties are mixed in as their own values, with no null check needed.
                hashCode = (hashCode * 397) ^ this.InternalInstrumentBrand;
                hashCode = (hashCode * 397) ^ this.InternalInstrumentModel;
                hashCode = (hashCode * 397) ^ this.BrandedProductModelVersion;
                hashCode = (hashCode * 397) ^ this.GenericModel;
                hashCode = (hashCode * 397) ^ this.GenericModelVersion;
                hashCode = (hashCode * 397) ^ this.HardwarePlatformConfiguration;
                hashCode = (hashCode * 397) ^ this.HardwarePlatformConfigurationVersion;
                // A null string contributes 0, so null and a string whose hash happens to be 0 mix
                // in identically, while Equals still tells them apart.
                hashCode = (hashCode * 397) ^ (this.FittingApplicationMinimumVersion != null ? this.FittingApplicationMinimumVersion.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.FittingApplicationVersion != null ? this.FittingApplicationVersion.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.ApplicationVersion != null ? this.ApplicationVersion.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.ReleasePackageVersion != null ? this.ReleasePackageVersion.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.FinalImageVersion != null ? this.FinalImageVersion.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.SerialNumber != null ? this.SerialNumber.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.MarketInfo != null ? this.MarketInfo.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.Scope != null ? this.Scope.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.Style != null ? this.Style.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.BondingList != null ? this.BondingList.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.BondingListRestoreStatus != null ? this.BondingListRestoreStatus.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.Vent != null ? this.Vent.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.ApplicationType != null ? this.ApplicationType.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.ReleaseNote != null ? this.ReleaseNote.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.LanguageTag != null ? this.LanguageTag.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.UpdateType != null ? this.UpdateType.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.PrimaryAppVersion != null ? this.PrimaryAppVersion.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.MaintenanceAppVersion != null ? this.MaintenanceAppVersion.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.ContentType != null ? this.ContentType.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.UpdateErrorCode != null ? this.UpdateErrorCode.GetHashCode() : 0);
                // Boolean.GetHashCode is 1 for true and 0 for false.
                hashCode = (hashCode * 397) ^ this.AdditionalUpdatesAvailable.GetHashCode();
                // Guid hashes by value, matching the by-value comparison of UpdateToken in Equals.
                hashCode = (hashCode * 397) ^ this.UpdateToken.GetHashCode();
                hashCode = (hashCode * 397) ^ (this.SoftwareRevisionString != null ? this.SoftwareRevisionString.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.ContentUrl != null ? this.ContentUrl.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Produces a multi-line log dump with one "Name = value" line per property, in declaration
        /// order.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            // UpdateUid prints its Guid.Empty fallback when unset, while other null strings
            // concatenate as nothing and leave an empty value after the equals sign.
            builder.AppendLine("UpdateUid = " + this.UpdateUid);
            builder.AppendLine("UpdatePackageUid = " + this.UpdatePackageUid);
            builder.AppendLine("ProductCategory = " + this.ProductCategory);
            builder.AppendLine("InternalInstrumentBrand = " + this.InternalInstrumentBrand.ToString());
            builder.AppendLine("InternalInstrumentModel = " + this.InternalInstrumentModel.ToString());
            builder.AppendLine("BrandedProductModelVersion = " + this.BrandedProductModelVersion.ToString());
            builder.AppendLine("GenericModel = " + this.GenericModel.ToString());
            builder.AppendLine("GenericModelVersion = " + this.GenericModelVersion.ToString());
            builder.AppendLine("HardwarePlatformConfiguration = " + this.HardwarePlatformConfiguration.ToString());
            builder.AppendLine("HardwarePlatformConfigurationVersion = " + this.HardwarePlatformConfigurationVersion.ToString());
            builder.AppendLine("FittingApplicationMinimumVersion = " + this.FittingApplicationMinimumVersion);
            builder.AppendLine("FittingApplicationVersion = " + this.FittingApplicationVersion);
            builder.AppendLine("ApplicationVersion = " + this.ApplicationVersion);
            builder.AppendLine("ReleasePackageVersion = " + this.ReleasePackageVersion);
            builder.AppendLine("FinalImageVersion = " + this.FinalImageVersion);
            builder.AppendLine("SerialNumber = " + this.SerialNumber);
            builder.AppendLine("MarketInfo = " + this.MarketInfo);
            builder.AppendLine("Scope = " + this.Scope);
            builder.AppendLine("Style = " + this.Style);
            builder.AppendLine("BondingList = " + this.BondingList);
            builder.AppendLine("BondingListRestoreStatus = " + this.BondingListRestoreStatus);
            builder.AppendLine("Vent = " + this.Vent);
            builder.AppendLine("ApplicationType = " + this.ApplicationType);
            builder.AppendLine("ReleaseNote = " + this.ReleaseNote);
            builder.AppendLine("LanguageTag = " + this.LanguageTag);
            builder.AppendLine("UpdateType = " + this.UpdateType);
            builder.AppendLine("PrimaryAppVersion = " + this.PrimaryAppVersion);
            builder.AppendLine("MaintenanceAppVersion = " + this.MaintenanceAppVersion);
            builder.AppendLine("ContentType = " + this.ContentType);
            builder.AppendLine("UpdateErrorCode = " + this.UpdateErrorCode);
            // Boolean.ToString prints True or False.
            builder.AppendLine("AdditionalUpdatesAvailable = " + this.AdditionalUpdatesAvailable.ToString());
            // Guid prints in its standard hyphenated form.
            builder.AppendLine("UpdateToken = " + this.UpdateToken.ToString());
            builder.AppendLine("SoftwareRevisionString = " + this.SoftwareRevisionString);
            builder.AppendLine("ContentUrl = " + this.ContentUrl);

            // Every line, the last included, ends with AppendLine's newline, so the result ends
            // with a line terminator.
            return builder.ToString();
        }
    }
}
