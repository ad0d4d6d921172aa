/*
 * A serializable pairing of a string Id with a double Value.
 */
using System.Runtime.Serialization;

using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.MemoryDataManager
{
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.NotSensitive, Service = "Godzilla",
        Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data")]
    public sealed class DataPoint
    {
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2")]
        public string Id { get; set; }

        [DataMember(Order = 20)]
        [DataDictionary(ValidFrom = "20.2")]
        public double Value { get; set; }

        /// <summary>
        /// Both fields are assigned as they are; the string is shared, which cannot leak changes
        /// because strings are immutable, so the copy is independent.
        /// </summary>
        public DataPoint Copy()
        {
            return new DataPoint()
            {
                Id = this.Id,
                Value = this.Value
            };
        }
    }
}
