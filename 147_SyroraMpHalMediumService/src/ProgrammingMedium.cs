using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumService
{
    /// <summary>
    /// Serialized by DataContractSerializer, so only members marked DataMember cross the service
    /// boundary; renaming a member changes the wire contract.
    /// </summary>
    [DataContract]
    public class ProgrammingMedium
    {
        [DataMember]
        public string Name { get; set; }
        
        [DataMember]
        public string MediumType { get; set; }
        
        [DataMember]
        public bool AvailabilityStatus { get; set; }
        
        [DataMember]
        public bool SupportsWirelessProgramming { get; set; }

        [DataMember]
        public bool SupportsWiredProgramming { get; set; }

        /// <summary>
        /// Passed back to OpenAsync and UpgradeMediumAsync to address this medium.
        /// </summary>
        [DataMember]
        public string ConnectionString { get; set; }

        /// <summary>
        ///     Gets or sets the medium properties. e.g. Array/Array serial number/SN/Ear pecific serial number
        /// </summary>
        [DataMember]
        public IDictionary<string, string> MediumProperties { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the medium supports upgrades and the upgrade should be carried
        ///     out.
        /// </summary>
        [DataMember]
        public bool CanBeUpgraded { get; set; }

        /// <summary>
        ///     Gets or sets the available firmware version for the medium
        /// </summary>
        [DataMember]
        public string? AvailableFirmwareVersion { get; set; }

        /// <summary>
        ///     Gets or sets the installed firmware version for the medium
        /// </summary>
        [DataMember]
        public string? FirmwareVersion { get; set; }
    }
}
