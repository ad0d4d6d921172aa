/*
 * Named property holding a single string, with a copy that keeps the same text and a quoted text
 * form.
 */
using System.Runtime.Serialization;

using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix
{
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.NonPersonalData, Service = "Godzilla")]
    public class StringProperty : PropertyBase
    {
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2", Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data")]
        public string Value { get; set; }

        public StringProperty()
        { }

        public StringProperty(string name, string value) : base(name)
        {
            Value = value;
        }

        public override PropertyBase Copy()
        {
            // Strings are immutable, so sharing the reference gives an independent copy.
            return new StringProperty(Name, Value);
        }

        public override string ToString()
        {
            // Null and empty stay distinct: null gives n=null, while an empty string gives n=''.
            if (Value == null)
            {
                return $"{Name}=null";
            }
            // Quotes mark where the value starts and ends, so leading or trailing spaces stay
            // visible.
            return $"{Name}='{Value}'";
        }
    }
}
