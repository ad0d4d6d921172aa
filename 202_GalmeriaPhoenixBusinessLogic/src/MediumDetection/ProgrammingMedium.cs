using System.Collections.Generic;

using Galmeria.Phoenix.BusinessLogic.HIConnection;
using Galmeria.Phoenix.BusinessLogic.MediumDetection;

namespace Galmeria.Phoenix.BusinessLogic.MediumDetection
{
    /// <summary>
    /// Describes a specific medium/tunnel for communication, along with the properties of the medium
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class ProgrammingMedium
    {
        /// <summary>
        /// A human readable name that identifies this medium, such as SNC, USB S800, USB S400 etc.
        /// Used for representing this medium in UI, logging and related purposes
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Name { get; set; }

        /// <summary>
        /// The medium/tunnel name. See <see cref="SessionConstants.ConnectionTypeUsb"/> set of constants in <see cref="SessionConstants"/>
        /// this also corresponds to communication handling plugin name, and handlerDefinition.name property in connection data.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string MediumType { get; set; }

        /// <summary>
        /// true if we should try to present it to the user. For instance a device for which 2 communication ports are discovered, only one needs  to be presented to the user.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool AvailabilityStatus { get; set; }

        /// <summary>
        /// true if this medium supports wireless programming
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool SupportsWirelessProgramming { get; set; }

        /// <summary>
        /// true if this medium supports wired programming
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool SupportsWiredProgramming { get; set; }
        
        /// <summary>
        /// string representation of this medium, should be used for communication with HI when starting a new session.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string ConnectionString { get; set; }

        /// <summary>
        /// a dictionary describing additional properties of the medium, such as the presence of USB dongle.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public IDictionary<string, string> MediumProperties { get; set; }

        /// <summary>
        /// true if the attachment can receive updates (dongle only for now).
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool CanBeUpgraded { get; set; }

        /// <summary>
        /// The firmware version available for an attached dongle.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string AvailableFirmwareVersion { get; set; }

        /// <summary>
        /// The firmware version of an attached dongle.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string FirmwareVersion { get; set; }
    }
}
