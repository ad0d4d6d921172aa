using System.Runtime.Serialization;

namespace Syrora.MpHal.DeviceSimulationEngine
{
    /// <summary>
    /// Calibration corrections per microphone, front and rear kept separately.
    /// </summary>
    [DataContract]
    public class DspInputCorrectionSettings : Settings
    {
        /// <summary>
        /// calibration input correction for the front microphone
        /// </summary>
        [DataMember]
        public double[] CalibInputCorrectionFront { get; set; }

        /// <summary>
        /// calibration input correction for the rear microphone
        /// </summary>
        [DataMember]
        public double[] CalibInputCorrectionRear { get; set; }
    }
}
