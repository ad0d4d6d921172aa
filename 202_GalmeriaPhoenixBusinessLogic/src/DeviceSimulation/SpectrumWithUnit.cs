/*
 * Carries a spectrum as parallel arrays of frequencies and values plus an output unit, serialized
 * as a data contract. Equality needs the same unit and, for each array, either the same reference
 * or equal lengths and an element-wise match under a DoubleComparer built with 3. The hash uses
 * only the array lengths, so two spectra that Equals accepts also hash alike.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.DeviceSimulation
{
    [KnownType(typeof(OutputSignalUnit))]
    [DataContract]
    public class SpectrumWithUnit : IEquatable<SpectrumWithUnit>
    {
        [DataMember(Order = 10)]
        public double[] Frequencies { get; set; }
        [DataMember(Order = 20)]
        public double[] Values { get; set; }
        [DataMember(Order = 30)]
        public OutputSignalUnit Unit { get; set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;

            return Equals((SpectrumWithUnit) obj);
        }

        public override int GetHashCode()
        {
            // Element values are left out, so the hash never depends on how DoubleComparer matches
            // them.
            return ((Frequencies != null ? Frequencies.Length.GetHashCode() : 0) * 397) ^ (Values != null ? Values.Length.GetHashCode() : 0);
        }

        public override string ToString()
        {
            if (Frequencies == null || !(Frequencies.Any())) return string.Empty;
            if (Values == null || !(Values.Any())) return string.Empty;
            if (Frequencies.Length != Values.Length)
                return "Frequencies do not have the same number of elements as Values";
            // Pairs each frequency with the value at the same index, so frequencies {1, 2} and
            // values {5, 6} give the unit followed by [1 : 5 , 2 : 6].
            return $"{Unit} [{string.Join(" , ", Frequencies.Select((frequency, n) => $"{frequency} : {Values[n]}"))}]";
        }

        public bool Equals(SpectrumWithUnit other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            if (other.Unit != Unit) return false;

            var FrequenciesRef = Frequencies == other.Frequencies;
            var FrequenciesVal = Values == other.Values;
            // Equal references, including both null, mean that array needs no further check.
            if (FrequenciesRef && FrequenciesVal) return true;

            if (!FrequenciesRef)
            {
                if (other.Frequencies == null || Frequencies == null) return false;
            }
            if (!FrequenciesVal)
            {
                if (other.Values == null || Values == null) return false;
            }

            var comparer = new DoubleComparer(3);
            // Only arrays whose references differ reach this comparison, and the null checks above
            // ensure both are non-null here.
            if (!FrequenciesRef && (other.Frequencies.Length != Frequencies.Length || !other.Frequencies.SequenceEqual(Frequencies, comparer))) return false;
            if (!FrequenciesVal && (other.Values.Length != Values.Length || !other.Values.SequenceEqual(Values, comparer))) return false;

            return true;
        }
    }
}
