using System;
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Data class containing the battery replacement information
    /// </summary>
    [DataContract, SessionDataContract]
    [DataDictionaryAttribute(Type = "Data", DataSensitivity = Sensitivity.ContainsPIIPatientData, Service = "Godzilla",
        Comment = "This piece of data is anonymized before sending, i.e. deleted from sent data")]
    public class BatteryReplacement
    {
        /// <summary>
        /// Date it occurred
        /// </summary>
        [DataMember(Order = 10)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public DateTime Date { get; set; }

        /// <summary>
        /// Which device
        /// </summary>
        [DataMember(Order = 20)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public StrictSide Side { get; set; }

        /// <summary>
        /// Serial number of device
        /// </summary>
        [DataMember(Order = 30)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public String InstrumentSerialNumber { get; set; }

        /// <summary>
        /// Battery serial number
        /// </summary>
        [DataMember(Order = 40)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public String BatterySerialNumber { get; set; }

        /// <summary>
        ///  Make a deep copy of the object
        /// </summary>
        public BatteryReplacement Copy()
        {
            // MemberwiseClone copies the DateTime, the side and the two strings. None of them can
            // be changed in place, so the copy counts as deep for this class. A mutable reference
            // member added later would be shared between the copy and the source.
            return MemberwiseClone() as BatteryReplacement;
        }
    }
}
