using System;
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    #region VerifitMeasurementSetup

    /// <summary>
    /// Verifit measurement setup
    /// </summary>
    [DataContract, SessionDataContract]
    [DataDictionaryAttribute(Type = "Data", DataSensitivity = Sensitivity.ContainsPatientData, Service = "Godzilla")]
    public class VerifitMeasurementSetup
    {
        /// <summary>
        /// Measure date
        /// </summary>
        [DataMember(Order = 10)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public DateTime? MeasurementDate { get; set; }

        /// <summary>
        /// Measure signal
        /// </summary>
        [DataMember(Order = 20)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public string MeasurementSignal { get; set; }

        /// <summary>
        /// REM system rationale
        /// </summary>
        [DataMember(Order = 30)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public string RemSystemRationale { get; set; }

        /// <summary>
        /// Measurement system
        /// </summary>
        [DataMember(Order = 40)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public string MeasurementSystem { get; set; }

        /// <summary>
        /// Verifit mode (All the filteres off or ...)
        /// </summary>
        [DataMember(Order = 50)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public string VerifitMode { get; set; }

        /// <summary>
        /// Make a deep copy of the object
        /// </summary>
        public VerifitMeasurementSetup Copy()
        {
            // MeasurementDate is a nullable value type and the rest are strings, so copying by
            // assignment is enough.
            return new VerifitMeasurementSetup()
            {
                MeasurementDate = this.MeasurementDate,
                MeasurementSignal = this.MeasurementSignal,
                RemSystemRationale = this.RemSystemRationale,
                MeasurementSystem = this.MeasurementSystem,
                VerifitMode = this.VerifitMode
            };
        }
    }
    #endregion VerifitMeasurementSetup
}
