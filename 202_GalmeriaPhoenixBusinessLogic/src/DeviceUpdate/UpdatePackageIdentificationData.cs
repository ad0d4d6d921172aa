/*
 * Serializable record of an update package's identifying fields: a product category string, and
 * integer brand, model, generic model and hardware platform configuration values, most paired with
 * an integer version.
 */
namespace Galmeria.Phoenix.BusinessLogic.DeviceUpdate
{
    [System.Runtime.Serialization.DataContract]
    public class UpdatePackageIdentificationData
    {
        [System.Runtime.Serialization.DataMember]
        public string ProductCategory { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int InternalInstrumentBrand { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int InternalInstrumentModel { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int BrandedProductModelVersion { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int GenericModel { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int GenericModelVersion { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int HardwarePlatformConfiguration { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int HardwarePlatformConfigurationVersion { get; set; }

        /// <summary>
        /// These application, release package and software revision versions are plain strings, not
        /// Version objects, so comparing them is textual unless the reader parses them first.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string MaintenanceAppVersion { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string PrimaryAppVersion { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string ReleasePackageVersion { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string SoftwareRevisionString { get; set; }
    }
}
