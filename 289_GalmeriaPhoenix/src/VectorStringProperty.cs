/*
 * Named property holding an array of strings, taking its own copy of the array on construction and
 * on Copy.
 */
using System.Linq;
using System.Runtime.Serialization;

using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix
{
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.NonPersonalData, Service = "Godzilla")]
    public class VectorStringProperty : PropertyBase
    {
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2", Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data")]
        public string[] Value { get; set; }

        public VectorStringProperty()
        { }

        public VectorStringProperty(string name, string[] value) : base(name)
        {
            // Copying here means later edits to the caller's array do not change this property.
            Value = value == null ? null : value.ToArray();
        }

        public override PropertyBase Copy()
        {
            // The constructor copies again, giving the result its own array.
            return new VectorStringProperty(Name, Value?.ToArray());
        }

        public override string ToString()
        {
            if (Value == null)
            {
                return $"{Name}=null";
            }
            // Elements are joined without quotes, e.g. {a, b} gives n=[a; b]; an empty array gives
            // n=[].
            return $"{Name}=[{string.Join("; ", Value)}]";
        }
    }
}
