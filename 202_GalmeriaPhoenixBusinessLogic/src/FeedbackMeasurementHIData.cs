/*
 * Holds one feedback measurement result: the measured limit spectrum, a quality text, an accepted
 * flag and the time of the last accepted measurement, all in the data contract. Copy goes through
 * the copy constructor, which falls back to an empty spectrum when given null.
 */
using System;
using System.Runtime.Serialization;
// using Galmeria.Phoenix.BusinessLogic.Executables;
// using Galmeria.Phoenix.CoreContracts;

namespace Galmeria.Phoenix.BusinessLogic
{
    // program-specific data (e.g. for measurement quality in the HI)
    [DataContract]
    [SessionDataContract]
    public class FeedbackMeasurementHIData : IGenericDataObject
    {
        [DataMember]
        public Spectrum MeasuredLimit { get; set; }

        [DataMember]
        public string MeasurementQuality { get; set; }

        [DataMember]
        public bool MeasurementAccepted { get; set; }


        [DataMember]
        public DateTime LastAcceptedMeasurementTimestamp { get; set; }

        public IGenericDataObject Copy()
        {
            return new FeedbackMeasurementHIData(this);
        }

        /// <summary>
        /// Only the spectrum gets a value; MeasurementQuality stays null and the timestamp stays
        /// DateTime.MinValue until set.
        /// </summary>
        private void Initialize()
        {
            MeasuredLimit = new Spectrum { Frequencies = Array.Empty<double>(), Values = Array.Empty<double>() };
        }

        public FeedbackMeasurementHIData()
        {
            Initialize();
        }
        public FeedbackMeasurementHIData(FeedbackMeasurementHIData other)
        {
            if (other == null)
            {
                Initialize();
                return;
            }
            // The spectrum goes through its own Copy, with null kept as null; the string, flag and
            // timestamp are assigned directly.
            MeasuredLimit = other.MeasuredLimit?.Copy();
            MeasurementQuality = other.MeasurementQuality;
            MeasurementAccepted = other.MeasurementAccepted;
            LastAcceptedMeasurementTimestamp = other.LastAcceptedMeasurementTimestamp;
        }
    }
}
