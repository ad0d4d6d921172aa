using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// ClientREUG data class, used on Remoteservice interface
    /// </summary>
    [DataContract]
    public class ClientREUGData
    {
        /// <summary>
        /// REUG measured
        /// </summary>
        [DataMember]
        public REUGData Measured { get; set; }

        /// <summary>
        /// REUG predicted
        /// </summary>
        [DataMember]
        public REUGData Predicted { get; set; }

        /// <summary>
        /// Data origin
        /// </summary>
        [DataMember]
        public RealEarDataOrigin SelectedDataOrigin { get; set; }

        /// <summary>
        /// Measurement setup
        /// </summary>
        [DataMember]
        public REUGMeasurementSetup MeasurementSetup { get; set; }
    }
}
