/*
 * Holds three integer step settings (start, end and time per step) as a serializable session data
 * contract, and can produce an independent copy of itself.
 */
using System;
using System.Runtime.Serialization;
namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    [DataDictionary.DataDictionary(Type = "Data", Service = "Godzilla", DataSensitivity = DataDictionary.Sensitivity.Indifferent)]
    [SessionDataContract]
    public class AutomaticAdaptationInfo
    {
        /// <summary>
        /// The Order values 10, 20 and 30 fix the sequence in which these members are serialized.
        /// </summary>
        [DataMember(Order = 10)]
        [DataDictionary.DataDictionary(ValidFrom = "20.2")]
        public Int32  StartStep { get; set; }

        [DataMember(Order = 20)]
        [DataDictionary.DataDictionary(ValidFrom = "20.2")]
        public Int32  EndStep { get; set; }

        [DataMember(Order = 30)]
        [DataDictionary.DataDictionary(ValidFrom = "20.2")]
        public Int32  TimePerStep { get; set; }

        /// <summary>
        /// A member-by-member copy; because all three properties are Int32 values, the result
        /// shares no state with the source.
        /// </summary>
        public AutomaticAdaptationInfo Copy()
        {
            AutomaticAdaptationInfo copy = new AutomaticAdaptationInfo
                  {            
                   StartStep = this.StartStep,
                   EndStep = this.EndStep,
                   TimePerStep = this.TimePerStep,
                  };
            return copy;
        }
    }
}
