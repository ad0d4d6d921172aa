using System.Linq;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.UpgradeSession
{
    /// <summary>
    /// Firmware package fetched from the cloud: its identification data and zip content.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    public class FirmwareUpdatePackage
    {
        /// <summary>
        /// The UpdatePackageIdentificationData is sent to the cloud to be able to get back
        /// the information needed for instructing instrument to go for upgrade or downgrade.
        /// i.e.  ProductId, HiSoftwareVersion, Date, Checksum.
        /// </summary>
        [DataMember(Order = 10)]
        public UpdatePackageIdentificationData UpdatePackageIdentificationData { get; set; }

        /// <summary>
        /// The data in the zip file that was downloaded from cloud.
        /// The zip data must be sent to Dfu in order for upgrade/downgrade to happen.
        /// </summary>
        [DataMember(Order = 20)]
        public byte[] ZipData { get; set; }

        /// <summary>
        /// The release notes for upgrade/downgrade package.
        /// </summary>
        [DataMember(Order = 30)]
        public string ReleaseNotes
        {
            // Stored inside UpdatePackageIdentificationData, so reading or setting it throws while
            // that is null, serialization included.
            get=> UpdatePackageIdentificationData.ReleaseNote;
            set => UpdatePackageIdentificationData.ReleaseNote =value;
        }

        /// <summary>
        /// ReleaseNotes travel with the copied identification data. ZipData is copied byte by byte.
        /// </summary>
        public FirmwareUpdatePackage Copy()
        {
            return new FirmwareUpdatePackage
            {
                UpdatePackageIdentificationData = UpdatePackageIdentificationData?.Copy(),
                ZipData = ZipData?.Select(x => x).ToArray()
            };
        }
    }
}
