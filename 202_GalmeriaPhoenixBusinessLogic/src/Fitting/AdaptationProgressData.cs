using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.Fitting
{
    /// <summary>
    /// Contains information about the Adaptation progress as read from a device.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class AdaptationProgressData
    {
        /// <summary>
        /// Gets or sets an indication of the adaptation progress as a value in the range 0 to 100% (inclusive).
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public double AdaptationProgress { get; set; }

        /// <summary>
        /// Gets or sets an indication of the current status.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string DataStatus { get; set; }
     }
}
