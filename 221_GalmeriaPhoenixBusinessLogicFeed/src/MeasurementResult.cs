namespace Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager
{
    using System.Runtime.Serialization;
    // using Galmeria.Phoenix.CoreContracts.Data;

    /// <summary>
    /// During fitting, a measurement can be started/stopped. This class holds the result of a single measurement in the feedback manger.
    /// </summary>
    [DataContract]
    public class MeasurementResult
    {
        /// <summary>
        /// Side the measurement was taken on; each result covers exactly one ear.
        /// </summary>
        [DataMember]
        public StrictSide Side { get; set; }

        [DataMember]
        public MeasurementQuality Quality { get; set; }
    }
}
