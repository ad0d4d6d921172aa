using System.Runtime.Serialization;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;

namespace Galmeria.Phoenix.BusinessLogic.UpgradeSession
{
    /// <summary>
    /// Couples a firmware package with the serial it targets, since one package can serve both
    /// instruments.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    public class UpdatePackageData
    {
        [DataMember(Order = 10)]
        public FirmwareUpdatePackage Package { get; set; }

        /// <summary>
        /// The serial to upgrade on.
        /// This has to be separate because a build Vconn is shared by both instruments.
        /// </summary>
        [DataMember(Order = 20)]
        public string Serial { get; set; }

        public UpdatePackageData(FirmwareUpdatePackage package, string serial)
        {
            this.Package = package;
            this.Serial = serial;
        }

        public UpdatePackageData()
        {
        }

        public UpdatePackageData Copy()
        {
            // Package is copied when present; a null Package stays null.
            return new UpdatePackageData { Package = this.Package?.Copy(), Serial = this.Serial };
        }
    }
}
