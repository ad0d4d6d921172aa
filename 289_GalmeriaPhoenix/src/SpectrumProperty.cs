/*
 * Named property whose value is a spectrum of frequencies and values. Copy builds an independent
 * duplicate, and ToString renders a multi-line, culture-independent text form for inspection.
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
    public class SpectrumProperty : PropertyBase
    {
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "22.1", Comment = "SpectrumWithUnit removed from logging. Investigation results still hold")]
        public Spectrum Value { get; set; }

        public SpectrumProperty()
        { }

        public SpectrumProperty(string name, Spectrum value) : base(name)
        {
            Value = value;
        }

        public override PropertyBase Copy()
        {
            // Builds a new Spectrum with fresh arrays, so edits to the copy never touch the
            // source; a null Value or a null array stays null.
            return new SpectrumProperty(Name, Value == null ? null : new Spectrum { Frequencies = Value.Frequencies?.ToArray(), Values = Value.Values?.ToArray() });
        }

        public override string ToString()
        {
            if (Value == null)
            {
                return $"{Name}=null";
            }

            // The output spans several lines: e.g. name g with Frequencies {250, 500} and null
            // Values gives g={, then Frequencies=[250; 500], then Values=null, then a closing
            // brace.
            var result = $"{Name}={{" + System.Environment.NewLine;
            if (Value.Frequencies == null)
            {
                result += $"  Frequencies=null," + System.Environment.NewLine;
            }
            else
            {
                // Round-trip format with invariant culture keeps full precision and a dot decimal
                // separator on any machine locale.
                result += $"  Frequencies=[" + string.Join("; ", Value.Frequencies.Select(v => v.ToString("R", CultureInfo.InvariantCulture))) + $"]," + System.Environment.NewLine;
            }

            if (Value.Values == null)
            {
                result += $"  Values=null" + System.Environment.NewLine;
            }
            else
            {
                result += $"  Values=[" + string.Join("; ", Value.Values.Select(v => v.ToString("R", CultureInfo.InvariantCulture))) + $"]" + System.Environment.NewLine;
            }
            result += "}";
            return result;
        }
    }
}
