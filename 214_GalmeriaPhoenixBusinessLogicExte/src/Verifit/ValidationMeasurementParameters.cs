/*
 * Session-stored setting, serialized as a data contract, that says whether a validation
 * measurement should run and with which measurement configuration.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    [DataContract]
    [SessionDataContract]
    public class ValidationMeasurementParameters : IGenericDataObject
    {
        public const string
            Name = "ValidationMeasurementParameters";

        [DataMember]
        public bool PerformValidationMeasurement { get; set; }

        [DataMember]
        public MeasurementConfiguration MeasurementConfiguration { get; set; }

        /// <summary>
        /// Builds a new object and duplicates the configuration through its own Copy. A null
        /// configuration stays null.
        /// </summary>
        public IGenericDataObject Copy()
        {
            return new ValidationMeasurementParameters
                       {
                           PerformValidationMeasurement = this.PerformValidationMeasurement,
                           MeasurementConfiguration = this.MeasurementConfiguration?.Copy()
                       };
        }
    }
}
