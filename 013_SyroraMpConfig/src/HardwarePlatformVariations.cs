namespace Syrora.MpConfig
{
    using System.Linq;

    /// <summary>
    /// Represents set of available variations and restriction between those.
    /// </summary>
    public class HardwarePlatformVariations
    {
        /// <summary>
        /// A variation (eg. Microphone placement) ID and the available varitions within that group (eg. right and left)
        /// </summary>
        public Variation[] AvailableVariations;

        /// <summary>
        /// An array of illegal combinations of variations. If a combination exist in this list, it means it is illegal and cannot be built.
        /// </summary>
        public HardwarePlatformRestriction[] HardwarePlatformRestrictions;

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (obj is null || GetType() != obj.GetType())
            {
                return false;
            }

            var p = (HardwarePlatformVariations)obj;
            // Both arrays are compared element by element in order. Each pair of elements is
            // compared through its own Equals.
            return this.AvailableVariations.SequenceEqual(p.AvailableVariations) && this.HardwarePlatformRestrictions.SequenceEqual(p.HardwarePlatformRestrictions);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return this.AvailableVariations.Length * 397
                   ^ this.HardwarePlatformRestrictions.Length;
        }
    }
}
