using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngine.Models.Requests
{
    /// <summary>
    /// HearingInstrumentIdentificationData
    /// </summary>
    [DataContract]
    public class HearingInstrumentIdentificationData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HearingInstrumentIdentificationData" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected HearingInstrumentIdentificationData() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="HearingInstrumentIdentificationData" /> class.
        /// </summary>
        public HearingInstrumentIdentificationData(string serialNumber, Version releasePackageVersion, JObject hiidProperties)
        {
            // No null checks here, unlike the request types; any argument may be null and is
            // stored as is.
            this.HIIDProperties = hiidProperties;
            this.SerialNumber = serialNumber;
            this.ReleasePackageVersion = releasePackageVersion;
        }

        /// <summary>
        /// Gets or Sets SerialNumber
        /// </summary>
        [DataMember(Name = "SerialNumber")]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or Sets ReleasePackageVersion
        /// </summary>
        [DataMember(Name = "ReleasePackageVersion")]
        public Version ReleasePackageVersion { get; set; }

        /// <summary>
        /// Gets or Sets HIIDProperties
        /// </summary>
        [DataMember]
        public JObject HIIDProperties { get; set; }
    }
}
