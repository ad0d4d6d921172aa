/*
 * Holds levels, frequencies and band frequencies as double arrays, plus a context string, as a
 * serializable value that compares by content. Copy gives the new grid its own arrays. Equality
 * compares each array element by element and in order, so two grids built separately from the same
 * numbers are equal, and == agrees with Equals.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerManager
{
    [DataContract]
    [SessionDataContract]
    [KnownType(typeof(double[]))]
    [DataDictionary(Service = "Godzilla", Type = "Data", DataSensitivity = Sensitivity.Plain)]
    public sealed class FrequencyLevelGrid : IEquatable<FrequencyLevelGrid>
    {
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public double[] Levels { get; set; }

        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public double[] Frequencies { get; set; }

        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public double[] BandFrequencies { get; set; }

        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public string FittingBandContext { get; set; }

        /// <summary>
        /// A cloned double array is new storage holding the same numbers, so changing the copy
        /// leaves this grid untouched. A null array stays null.
        /// </summary>
        public FrequencyLevelGrid Copy()
        {
            return new FrequencyLevelGrid
            {
                Levels = (double[])Levels?.Clone(),
                Frequencies = (double[])Frequencies?.Clone(),
                BandFrequencies = (double[])BandFrequencies?.Clone(),
                FittingBandContext = FittingBandContext
            };
        }

        public bool Equals(FrequencyLevelGrid other)
        {
            if(other == null)
            {
                return false;
            }

            // The array pairs bind to the static overload below. The string pair has no matching
            // overload here, so it goes through object.Equals, which compares the text.
            return Equals(Levels, other.Levels) && Equals(Frequencies, other.Frequencies) && Equals(BandFrequencies, other.BandFrequencies) && Equals(FittingBandContext, other.FittingBandContext);
        }

        public override bool Equals(object obj)
        {
            if(obj is null)
            {
                return false;
            }

            if(ReferenceEquals(this, obj))
            {
                return true;
            }

            if(obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((FrequencyLevelGrid)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Only array lengths feed the hash, so grids that differ in values or context
                // share a hash, while equal grids always hash alike. For example, Levels {1, 2}
                // and {5, 6} both add length 2.
                return (((((Levels?.Length ?? -1) * 397) ^ (Frequencies?.Length ?? -2)) * 397) ^ (BandFrequencies?.Length ?? -3));
            }
        }

        public static bool operator ==(FrequencyLevelGrid left, FrequencyLevelGrid right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(FrequencyLevelGrid left, FrequencyLevelGrid right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Both null is equal and one null is unequal. Otherwise SequenceEqual needs equal length
        /// and equal values at each index, so {1, 2} differs from {2, 1}.
        /// </summary>
        public static bool Equals(double[] left, double[] right)
        {
            if(left == null && right == null)
            {
                return true;
            }
            if(left == null || right == null)
            {
                return false;
            }
            return right.SequenceEqual(left);
        }
    }
}
