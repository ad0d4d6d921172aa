/*
 * Data contract describing one fine-tuning assistant path as six strings: section, category,
 * topic, complaint, and a left and a right solution. Json.NET leaves out any property whose value
 * is null, so unset levels are absent from the JSON. Explicit Order values fix the data-contract
 * sequence, and every member is tagged non-PII and valid from 21.2.
 */
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataDictionary(DataSensitivity = Sensitivity.NonPii, Type = "Data", Service = "Godzilla")]
    [Newtonsoft.Json.JsonObject(ItemNullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    [DataContract]
    public class FineTuningAssistantPath
    {
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "21.2")]
        public string SectionId { get; set; }

        [DataMember(Order = 20)]
        [DataDictionary(ValidFrom = "21.2")]
        public string Category { get; set; }

        [DataMember(Order = 30)]
        [DataDictionary(ValidFrom = "21.2")]
        public string Topic { get; set; }
        
        [DataMember(Order = 40)]
        [DataDictionary(ValidFrom = "21.2")]
        public string Complaint { get; set; }

        [DataMember(Order = 50)]
        [DataDictionary(ValidFrom = "21.2")]
        public string LeftSolution { get; set; }

        [DataMember(Order = 60)]
        [DataDictionary(ValidFrom = "21.2")]
        public string RightSolution { get; set; }
    }
}
