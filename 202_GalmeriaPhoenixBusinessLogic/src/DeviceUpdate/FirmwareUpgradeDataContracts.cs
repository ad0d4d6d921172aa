/*
 * Data contracts for firmware update payloads. CombinedUpdatePackage pairs identification data
 * with two package payloads held as JSON text. UpdatePackage carries an update Guid, several raw
 * byte arrays and a Vent string.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.DeviceUpdate
{
    [System.Runtime.Serialization.DataContract]
    public class CombinedUpdatePackage
    {
        [System.Runtime.Serialization.DataMember]
        public UpdatePackageIdentificationData IdentificationData { get; set; }

        /// <summary>
        /// Kept as a string rather than a typed object, so the package inside is outside this
        /// contract's schema and the consumer must parse it.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string PrimaryUpdatePackageJson { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string MaintenanceUpdatePackageJson { get; set; }
    }

    [System.Runtime.Serialization.DataContract]
    public class UpdatePackage
    {
        [System.Runtime.Serialization.DataMember]
        public Guid UpdateId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public byte[] FirmwareImage { get; set; }

        [System.Runtime.Serialization.DataMember]
        public byte[] DriverRoute { get; set; }

        [System.Runtime.Serialization.DataMember]
        public byte[] DriverBytes { get; set; }

        [System.Runtime.Serialization.DataMember]
        public byte[] MagicWord { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Vent { get; set; }
    }
}
