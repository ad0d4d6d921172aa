namespace Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Range of acoustic noise levels that one NoiseRating covers; both bounds count as inside the
    /// rating.
    /// </summary>
    [DataContract]
    public class NoiseRatingConfiguration
    {
        /// <summary>
        /// the minimal noise level in this rating (included).
        /// </summary>
        [DataMember]
        public double MinLevel { get; set; }

        /// <summary>
        /// the maximal acoustic noise level in this rating (included).
        /// </summary>
        [DataMember]
        public double MaxLevel { get; set; }
    }
}
