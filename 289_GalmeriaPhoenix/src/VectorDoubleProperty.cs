/*
 * Named property holding an array of doubles, copied into a new array on Copy and printed as a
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
    public class VectorDoubleProperty : PropertyBase
    {
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2", Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data")]
        public double[] Value { get; set; }

        public VectorDoubleProperty()
        { }

        /// <summary>
        /// The constructor stores the caller's array itself, so later changes to that array show
        /// through this property.
        /// </summary>
        public VectorDoubleProperty(string name, double[] value) : base(name)
        {
            Value = value;
        }

        public override PropertyBase Copy()
        {
            // ToArray gives the copy its own array, so changing an element afterwards leaves the
            // source untouched; null stays null.
            return new VectorDoubleProperty(Name, Value?.ToArray());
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
                // Round-trip format with invariant culture keeps full precision and a dot
                // separator, e.g. {1.5, 2} prints as gain=[1.5; 2].
                result += $"[" + string.Join("; ", Value.Select(v => v.ToString("R", CultureInfo.InvariantCulture))) + $"]";
            }
            return result;
        }
    }
}
