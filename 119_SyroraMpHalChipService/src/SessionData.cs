/*
 * Serializable session state: the medium connection string, the detected instruments keyed by
 * string, and the application id, release type and version.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService
{
    [DataContract]
    public class SessionData
    {
        private const string UnknownReleaseType = "Unknown";

        public SessionData()
        {
            // Keys compare case-insensitively, so the keys "Left" and "LEFT" find the same
            // instrument entry.
            DetectedInstruments = new Dictionary<string, InstrumentDetails>(System.StringComparer.InvariantCultureIgnoreCase);
        }

        [DataMember]
        public string MediumConnectionString { get; set; }

        [DataMember]
        public Dictionary<string, InstrumentDetails> DetectedInstruments { get; set; }

        [DataMember]
        public int ApplicationId { get; set; }

        /// <summary>
        /// Defaults to "Unknown" until a release type is set.
        /// </summary>
        [DataMember]
        public string ApplicationReleaseType { get; set; } = UnknownReleaseType;

        [DataMember]
        public System.Version ApplicationVersion { get; set; }
    }
}
#pragma warning restore 1591
