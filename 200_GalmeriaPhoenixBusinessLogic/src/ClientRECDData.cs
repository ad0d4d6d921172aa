using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// ClientRECDData data class
    /// </summary>
    [DataContract]
    public class ClientRECDData
    {
        /// <summary>
        /// RECD measured
        /// </summary>
        [DataMember]
        public RECDData Measured { get; set; }

        /// <summary>
        /// RECD predicted
        /// </summary>
        [DataMember]
        public RECDData Predicted { get; set; }

        /// <summary>
        /// Data origin
        /// </summary>
        [DataMember]
        public RealEarDataOrigin SelectedDataOrigin { get; set; }

        /// <summary>
        /// Measurement setup
        /// </summary>
        [DataMember]
        public RECDMeasurementSetup MeasurementSetup { get; set; }
    }
}
