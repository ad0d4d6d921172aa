using System;
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Representation of measurement data point on an audiogram: frequency and audiogram measurement tag
    /// A unique key of a MeasurementPointTag is the filed Frequency (frequency scale's position)
    /// </summary>
    [DataContract, SessionDataContract]
    [DataDictionaryAttribute(Type = "Data", DataSensitivity = Sensitivity.ContainsPatientData, Service = "Godzilla")]
    public class MeasurementPointTag
    {
        /// <summary>
        /// Measurement frequency
        /// </summary>
        [DataMember(Order = 10, IsRequired = true)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public double Frequency { get; set; }

        /// <summary>
        /// Data point's typed marker
        /// </summary>
        [DataMember(Order = 20, IsRequired = true)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public AudiogramMeasurementTag MeasurementTag { get; set; }

        #region Overrides

        /// <summary>
        /// Frequencies are compared through DoubleComparer(3), so values that differ only beyond
        /// its tolerance count as equal. The tag must match exactly.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            MeasurementPointTag other = (MeasurementPointTag)obj;
            if (new DoubleComparer(3).Equals(other.Frequency, Frequency) == false)
            {
                return false;
            }

            if (other.MeasurementTag.Equals(MeasurementTag) == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The hash leaves out Frequency, because Equals compares it with a tolerance. Two equal
        /// tags therefore always hash the same.
        /// </summary>
        public override int GetHashCode()
        {
            int result = 17;
            result = 31 * result + MeasurementTag.GetHashCode();
            return result;
        }

        #endregion

        /// <summary>
        /// The two members are copied by assignment, so the copy shares nothing mutable with the
        /// source as long as AudiogramMeasurementTag is a value type.
        /// </summary>
        public MeasurementPointTag Copy()
        {
            return new MeasurementPointTag { Frequency = Frequency, MeasurementTag = MeasurementTag };
        }
    }
}
