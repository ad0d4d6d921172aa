/*
 * Bundles one upgrade's identifier with its firmware image, driver data, magic word and vent
 * setting as a data contract whose elements serialize in Order 10 through 60.
 */
using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.UpgradeSession
{
    [DataContract]
    [SessionDataContract]
    public class HiUpgradePackage
    {
        [DataMember(Order = 10)]
        public Guid UpgradeId { get; set; }

        [DataMember(Order = 20)]
        public byte[] FirmwareImage { get; set; }

        [DataMember(Order = 30)]
        public byte[] DriverRoute { get; set; }

        [DataMember(Order = 40)]
        public byte[] DriverBytes { get; set; }

        [DataMember(Order = 50)]
        public byte[] MagicWord { get; set; }

        [DataMember(Order = 60)]
        public StringProperty Vent { get; set; }
    }
}
