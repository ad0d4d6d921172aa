using System.Collections.Generic;
using System.Linq;

using Galmeria.Phoenix.BusinessLogic.HIConnection;

namespace Galmeria.Phoenix.BusinessLogic.HIConnection
{
    /// <summary>
    /// The result of the heartbeat selt-check, reporting back information on the presence of the Instrument and heartbeat-result parameters.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class HeartbeatResult
    {
        /// <summary>
        /// Gets or sets a value indicating whether the heartbeat considers the instrument present.
        /// </summary>
        /// <value>Whether the instrument is present</value>
        [System.Runtime.Serialization.DataMember]
        public bool InstrumentPresent { get; set; }

        /// <summary>
        /// Gets a dictionary with the heartbeat result parameter values.
        /// </summary>
        /// <value>
        /// Heartbeat-result parameters reported back from the selt-check.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public Dictionary<string, int> Parameters { get; set; }
    }
}
