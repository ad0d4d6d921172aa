/*
 * Holds a spectrum as two parallel arrays, frequencies and values, serialized in that order.
 * Equality compares the arrays element by element through a DoubleComparer built with 3, after
 * matching which arrays are null. The hash uses only array lengths, so it agrees with that element
 * comparison. ToString pairs each frequency with the value at the same index.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix
{
    [DataContract, SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.NonPersonalData, Service = "Godzilla")]
    public class Spectrum : IEquatable<Spectrum>
    {
        [DataDictionary(ValidFrom = "20.2", Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data. This is the name of the property. All other property types in this group derive from this base type.")]
        [DataMember(Order = 10)]
        public double[] Frequencies { get; set; }

        [DataDictionary(ValidFrom = "20.2", Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data. This is the name of the property. All other property types in this group derive from this base type.")]
        [DataMember(Order = 20)]
        public double[] Values { get; set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact type match is required, so an instance of a derived type never equals a
            // plain Spectrum here.
            if (obj.GetType() != GetType()) return false;

            return Equals((Spectrum)obj);
        }

        public override int GetHashCode()
        {
            // Only the lengths are hashed, so spectra the comparer accepts as equal despite
            // slightly different elements still share a hash; any two spectra with five
            // frequencies and five values hash alike.
            return ((Frequencies != null ? Frequencies.Length.GetHashCode() : 0) * 397)
                   ^ (Values != null ? Values.Length.GetHashCode() : 0);
        }

        public override string ToString()
        {
            if (Frequencies == null || !Frequencies.Any()) { return string.Empty; }

            if (Values == null || !Values.Any()) { return string.Empty; }

            // This must come before the join, because the Select below indexes Values by each
            // frequency's position and would fail if Values were shorter.
            if (Frequencies.Length != Values.Length) { return "Frequencies do not have the same number of elements as Values"; }

            // For Frequencies {1, 2} and Values {3, 4} this gives "[1 : 3 , 2 : 4]".
            return "[" + string.Join(" , ", Frequencies.Select((frequency, n) => $"{frequency} : {Values[n]}")) + "]";
        }

        public bool Equals(Spectrum other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            var comparer = new DoubleComparer(3);

            if (other.Frequencies == null && Frequencies != null || other.Frequencies != null && Frequencies == null)
            {
                // one is null, so not the same
                return false;
            }

            if (other.Values == null && Values != null || other.Values != null && Values == null)
            {
                // one is null, so not the same
                return false;
            }

            // After the two checks above, each array is null on both sides or set on both, so
            // testing other alone is enough.
            if (other.Frequencies == null && other.Values == null)
            {
                // both are null, so are the same
                return true;
            }

            // Skipped when both Frequencies are null but Values are set, leaving the Values check
            // below to decide.
            if (other.Frequencies != null && Frequencies != null)
            {
                if (other.Frequencies.Length != Frequencies.Length)
                {
                    return false;
                }

                if (!other.Frequencies.SequenceEqual(Frequencies, comparer))
                {
                    return false;
                }
            }

            if (other.Values != null && Values != null)
            {
                if (other.Values.Length != Values.Length) { return false; }

                if (!other.Values.SequenceEqual(Values, comparer)) { return false; }
            }

            return true;
        }
    }
}
