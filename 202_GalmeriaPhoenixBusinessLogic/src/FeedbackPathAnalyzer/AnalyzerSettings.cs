using Galmeria.Phoenix.HalDataTypes;

using Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer
{
    /// <summary>
    /// Input for a feedback path analysis: the device data, plus an optional port that bypasses
    /// connection discovery.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class AnalyzerSettings
    {
        /// <summary>
        /// The Intermediate data of the device in the shape of a DEVICE DATA set Gets or sets the device data.
        /// </summary>
        /// <value>
        /// The device data.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public DeviceData DeviceData { get; set; }

        /// <summary>
        /// The optional port name to search for and establish a connection through.
        /// <para>
        /// If not specified, the connection will be discovered through HALionic related discovery and will pick the first suitable connection.
        /// </para>
        /// </summary>
        /// <value>
        /// The port.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public string Port { get; set; }
    }
}
