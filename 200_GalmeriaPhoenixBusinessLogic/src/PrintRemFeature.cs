/*
 * PrintRemFeature is one name/value pair of REM feature information, serialized as a data contract
 * with Name before Value, and it can copy itself.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Data class containing the rem feature information
    /// </summary>
    [DataContract, SessionDataContract]
    [DataDictionaryAttribute(Type = "Data", DataSensitivity = Sensitivity.ContainsPatientData, Service = "Godzilla")]
    public class PrintRemFeature
    {
        /// <summary>
        /// Name
        /// </summary>
        [DataMember(Order = 10)]
        [DataDictionaryAttribute(ValidFrom = "20.2", Comment = "Name of Data contents")]
        public string Name { get; set; }

        /// <summary>
        /// Value
        /// </summary>
        [DataMember(Order = 20)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public string Value { get; set; }

        #region Copy

        /// <summary>
        /// Copy the print feature
        /// </summary>
        public PrintRemFeature Copy()
        {
            // Both members are strings, so assigning them is enough to make the copy independent,
            // because strings cannot be changed in place. Any new member needs adding here as
            // well.
            return new PrintRemFeature()
            {
                Name = this.Name,
                Value = this.Value,
            };
        }
        #endregion
    }
}
