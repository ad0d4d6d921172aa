using System;

using Galmeria.Phoenix.BusinessLogic.HIConnection;

namespace Galmeria.Phoenix.BusinessLogic.HIConnection
{
    /// <summary>
    ///  Contains information about the application.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class SessionInfo
    {
        /// <summary>
        /// Gets the application id.
        /// </summary>
        /// <value>
        /// The application id.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public int ApplicationId { get; set; }

        /// <summary>
        /// Gets the application version.
        /// </summary>
        /// <value>
        /// The application version.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public Version ApplicationVersion { get; set; }

        /// <summary>
        /// Gets the application release type.
        /// </summary>
        /// <value>
        /// The application release type.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public string ApplicationReleaseType { get; set; } = "Unknown";
    }
}
