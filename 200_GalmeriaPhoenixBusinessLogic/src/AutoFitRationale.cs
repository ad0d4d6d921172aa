/*
 * AutoFitRationale pairs a rationale name with its AutoFit target source, serialized in the listed
 * order, and can copy itself.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Data class containing the AutoFit rationale
    /// </summary>
    [DataContract, SessionDataContract]
    [DataDictionaryAttribute(Type = "Data", DataSensitivity = Sensitivity.ContainsPatientData, Service = "Godzilla")]
    public class AutoFitRationale
    {
        /// <summary>
        /// Name
        /// </summary>
        [DataMember(Order = 10)]
        [DataDictionaryAttribute(ValidFrom = "20.2", Comment = "Name of Data contents")]
        public string Name { get; set; }

        /// <summary>
        /// Rationale source
        /// </summary>
        [DataMember(Order = 20)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public Galmeria.Phoenix.BusinessLogic.AutoFit.AutoFitTargetSource Source { get; set; }

        #region Copy

        /// <summary>
        /// Both values are assigned as they are; Name is an immutable string, so sharing it cannot
        /// carry changes between copies.
        /// </summary>
        public AutoFitRationale Copy()
        {
            // The object initializer builds the copy in one expression; any member added to the
            // class must be added here too, or the copy drops it.
            return new AutoFitRationale()
            {
                Name = Name,
                Source = Source,
            };
        }
        #endregion
    }
}
