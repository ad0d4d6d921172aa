using System;
using System.Linq;
using System.Runtime.Serialization;

using Syrora.MpHal.HearingInstrumentCore;


namespace Syrora.MpHal.DeviceSimulationManager
{
    /// <summary>
    /// Class for holding a spectrum, with its frequencies, values and unit. Used for 
    /// speaker outputs and microphone inputs sent to and returned from the simulation.
    /// </summary>
    [DataContract]
    [KnownType(typeof(OutputSignalUnit))]
    public class SpectrumWithUnit : IEquatable<SpectrumWithUnit>
    {
        #region Public Properties

        /// <summary>
        /// Order fixes the sequence of members in the serialized data.
        /// </summary>
        [DataMember(Order = 10)]
        public double[] Frequencies { get; set; }
        [DataMember(Order = 20)]
        public double[] Values { get; set; }
        [DataMember(Order = 30)]
        public OutputSignalUnit Unit { get; set; }

        #endregion

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires the exact same runtime type, so a derived instance never equals a base
            // instance, which keeps Equals symmetric.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return this.Equals((SpectrumWithUnit)obj);
        }

        /// <summary>
        /// Equal instances always have equal array lengths, so hashing only the lengths stays
        /// consistent with the tolerant element comparison in Equals.
        /// </summary>
        public override int GetHashCode()
        {
            // To avoid overhead, we only take into account the sizes of the arrays, 
            // but not the actual element values
            return ((Frequencies == null ? 0 : Frequencies.Length.GetHashCode()) * 397) ^ ((Values == null ? 0 : Values.Length.GetHashCode()));
        }

        public override string ToString()
        {
            // A null or empty array gives an empty string, without the unit.
            if (Frequencies == null || !Frequencies.Any())
            {
                return string.Empty;
            }
            if (Values == null || !Values.Any())
            {
                return string.Empty;
            }
            // Without this check, Values[n] would go out of range when Values is shorter.
            if (Frequencies.Length != Values.Length)
            {
                return "Frequencies do not have the same number of elements as Values";
            }

            // Frequencies {100, 200} with Values {1, 2} print as the unit followed by " [100 : 1 ,
            // 200 : 2]".
            return $"{Unit} [{String.Join(" , ", Frequencies.Select((frequency, n) => $"{frequency} : {Values[n]}"))}]";
        }

        #region IEquatable implementation


        public bool Equals(SpectrumWithUnit other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (other.Unit != this.Unit)
            {
                return false;
            }

            // Are both the Frequencies and Values fields the same object in memory?
            bool areFreqRefsTheSame = (other.Frequencies == Frequencies);
            bool areValRefsTheSame = (other.Values == Values);
            // Can we say they are the same without looking at the individual elements ?
            if (areFreqRefsTheSame && areValRefsTheSame)
            {
                // Two null arrays count as the same reference, so two spectra with both arrays
                // null and the same unit are equal.
                return true;
            }
            // We need to compare individual elements, first we make sure the fields are available
            if (!areFreqRefsTheSame)
            {
                // Exactly one side null means unequal.
                if (other.Frequencies == null || Frequencies == null)
                {
                    return false;
                }
            }
            if (!areValRefsTheSame)
            {
                if (other.Values == null || Values == null)
                {
                    return false;
                }
            }
            // then we compare the elements based on a comparer with some numerical precision
            var comparer = new DoubleComparer(3);
            if (!areFreqRefsTheSame && (other.Frequencies.Length != Frequencies.Length || !other.Frequencies.SequenceEqual(Frequencies, comparer)))
            {
                return false;
            }
            if (!areValRefsTheSame && (other.Values.Length != Values.Length || !other.Values.SequenceEqual(Values, comparer)))
            {
                return false;
            }

            return true;
        }


        #endregion

    }
}
