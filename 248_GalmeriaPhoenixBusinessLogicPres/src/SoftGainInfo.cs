/*
 * Holds a PersonalSoftGain array and a Foig array of doubles as one value, and compares two such
 * values element by element through a DoubleComparer built with 3.
 */
namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public readonly struct SoftGainInfo : IEquatable<SoftGainInfo>
    {
        public SoftGainInfo(double[] personalSoftGain,
            double[] foig)
        {
            // The arrays are stored as passed, so later changes made by the caller show through
            // this value.
            this.PersonalSoftGain = personalSoftGain;
            this.Foig = foig;
        }

        public double[] PersonalSoftGain { get; }

        public double[] Foig { get; }

        public override bool Equals(object obj)
        {
            var comparer = new DoubleComparer(3);

            // Null, or an object of any other type, is never equal.
            if (!(obj is SoftGainInfo)) return false;

            var other = (SoftGainInfo)obj;
            // SequenceEqual also needs equal lengths, and both pairs of arrays must match.
            return other.PersonalSoftGain.SequenceEqual(this.PersonalSoftGain, comparer) &&
                   other.Foig.SequenceEqual(this.Foig, comparer);
        }

        public override int GetHashCode()
        {
            // Only the lengths feed the hash. This agrees with Equals because equal sequences have
            // equal lengths: lengths 4 and 6 give 4 ^ 6 = 2.
            var hashPersonalSoftGain = this.PersonalSoftGain.Length;
            var hashFoig = this.Foig.Length;

            return hashFoig ^ hashPersonalSoftGain;
        }

        public bool Equals(SoftGainInfo other)
        {
            // Boxes the value and reuses the comparer-based check above.
            return this.Equals((object)other);
        }

        public static bool operator ==(SoftGainInfo left, SoftGainInfo right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(SoftGainInfo left, SoftGainInfo right)
        {
            return !(left == right);
        }
    }
}
