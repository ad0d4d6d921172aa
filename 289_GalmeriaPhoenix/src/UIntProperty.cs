/*
 * Named property holding an unsigned 32-bit integer, with a copy and a plain name=value text form.
 */
using System.Runtime.Serialization;

using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix
{
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.NonPersonalData, Service = "Godzilla")]
    public class UIntProperty : PropertyBase
    {
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2", Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data")]
        public uint Value { get; set; }

        public UIntProperty()
        { }

        public UIntProperty(string name, uint value) : base(name)
        {
            Value = value;
        }

        public override PropertyBase Copy()
        {
            // uint is a value type, so passing it on duplicates the number.
            return new UIntProperty(Name, Value);
        }

        public override string ToString()
        {
            // No null case exists for uint; e.g. name gain and value 7 give gain=7.
            return $"{Name}={Value}";
        }
    }
}
