using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngine.Models.Requests
{
    /// <summary>
    /// GetLastStoredCoreDumpRequest
    /// </summary>
    [DataContract]
    public class GetLastStoredCoreDumpRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetLastStoredCoreDumpRequest" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected GetLastStoredCoreDumpRequest() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="GetLastStoredCoreDumpRequest" /> class.
        /// </summary>
        /// <param name="hiidVersion">hiidVersion (required).</param>
        /// <param name="serialNumber">serialNumber (required).</param>
        /// <param name="releasePackageVersion">releasePackageVersion (required).</param>
        public GetLastStoredCoreDumpRequest(string hiidVersion, string serialNumber, Version releasePackageVersion)
        {
            // to ensure "hiidVersion" is required (not null)
            if (hiidVersion == null)
            {
                // Only null is rejected; an empty string passes and is stored as given.
                throw new InvalidDataException("HIIDVersion is a required property for GetLastStoredCoreDumpRequest and cannot be null");
            }

            // to ensure "serialNumber" is required (not null)
            if (serialNumber == null)
            {
                throw new InvalidDataException("SerialNumber is a required property for GetLastStoredCoreDumpRequest and cannot be null");
            }

            // to ensure "releasePackageVersion" is required (not null)
            if (releasePackageVersion == null)
            {
                throw new InvalidDataException("ReleasePackageVersion is a required property for GetLastStoredCoreDumpRequest and cannot be null");
            }

            // Assignment happens only after all three checks, so a failed check leaves no partly
            // set instance.
            this.HiidVersion = hiidVersion;
            this.SerialNumber = serialNumber;
            this.ReleasePackageVersion = releasePackageVersion;
        }

        /// <summary>
        /// Gets or Sets HiidVersion
        /// </summary>
        [DataMember(Name="HIIDVersion", EmitDefaultValue=false)]
        public string HiidVersion { get; set; }

        /// <summary>
        /// Gets or Sets SerialNumber
        /// </summary>
        [DataMember(Name="SerialNumber", EmitDefaultValue=false)]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or Sets ReleasePackageVersion
        /// </summary>
        [DataMember(Name="ReleasePackageVersion", EmitDefaultValue=false)]
        public Version ReleasePackageVersion { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Null properties append nothing, leaving the label with an empty value rather than
            // the word null.
            StringBuilder sb = new StringBuilder();
            sb.Append("class GetLastStoredCoreDumpRequest {\n");
            sb.Append("  HIIDVersion: ").Append(HiidVersion).Append("\n");
            sb.Append("  SerialNumber: ").Append(SerialNumber).Append("\n");
            // The version is written through Version.ToString, so only the components it was built
            // with appear, for example 1.2 or 1.2.3.4.
            sb.Append("  ReleasePackageVersion: ").Append(ReleasePackageVersion).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }
    }
}
