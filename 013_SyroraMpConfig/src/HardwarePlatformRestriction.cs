namespace Syrora.MpConfig
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Represents a combination of elements
    /// </summary>
    public class HardwarePlatformRestriction
    {
        /// <summary>
        /// Elements of the results are chosen bases on the first found combination (illegalCombo with largest length, preferring earlier found in case of draw [legal])
        /// singleton combinations (1) are substituted with the default value if possible and 0 if not
        /// combination of length 2 give expanded search space by conditions
        /// any combination larger than that is ignored
        /// </summary>
        public Variant[] IllegalCombination;

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (obj is null || GetType() != obj.GetType())
            {
                return false;
            }

            var p = (HardwarePlatformRestriction)obj;
            // The comparison is order-sensitive: the same variants in a different order are not
            // equal. Both arrays must be non-null, because SequenceEqual throws on a null source.
            return this.IllegalCombination.SequenceEqual(p.IllegalCombination);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                foreach (var variant in this.IllegalCombination)
                {
                    hash = (hash * 31) + EqualityComparer<Variant>.Default.GetHashCode(variant);
                }

                return hash;
            }
        }
    }
}
