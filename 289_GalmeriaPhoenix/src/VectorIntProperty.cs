/*
 * Named property holding an array of ints, copied into a new array on Copy and printed as a
 * bracketed, semicolon-separated list.
 */
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;

using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix
{
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.NonPersonalData, Service = "Godzilla")]
    public class VectorIntProperty : PropertyBase
    {
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2", Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data")]
        public int[] Value { get; set; }

        public VectorIntProperty()
        { }

        /// <summary>
        /// The caller's array is stored as is, so the caller's later edits to it show up here.
        /// </summary>
        public VectorIntProperty(string name, int[] value) : base(name)
        {
            Value = value;
        }

        public override PropertyBase Copy()
        {
            // ToArray gives the copy its own array; null stays null.
            return new VectorIntProperty(Name, Value?.ToArray());
        }

        public override string ToString()
        {
            if (Value == null)
            {
                return $"{Name}=null";
            }

            var result = Name + "=";
            if (Value == null)
            {
                result += "null";
            }
            else
            {
                // Format D with invariant culture prints plain digits and a minus sign, e.g. {-3,
                // 10} becomes n=[-3; 10].
                result += $"[" + string.Join("; ", Value.Select(v => v.ToString("D", CultureInfo.InvariantCulture))) + $"]";
            }
            return result;
        }
    }
}
