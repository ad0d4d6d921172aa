#pragma warning disable SA1615 // Element return value should be documented
namespace Syrora.MpHal.MetaxRuntimeModel
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The ControlVectorActivationInfo.
    /// </summary>
    public struct ControlVectorActivationInfo : IEquatable<ControlVectorActivationInfo>, IGenericValueElement
    {
        /// <summary>
        /// Gets or sets the effect key.
        /// </summary>
        public int? Key { get; set; }

        /// <summary>
        /// Gets or sets the record key.
        /// </summary>
        public int Value { get; set; }

        /// <summary>
        /// Gets or sets the start address.
        /// </summary>
        public int StartAddress { get; set; }

        /// <summary>
        /// Gets or sets the pointer variable address for the control vector.
        /// </summary>
        public int PointerAddress { get; set; }

        /// <summary>
        /// The Equals.
        /// </summary>
        /// <param name="other">The other<see cref="ControlVectorActivationInfo"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public bool Equals(ControlVectorActivationInfo other)
        {
            // Key is compared as a nullable, so a null key equals only another null key.
            return this.Value == other.Value &&
                this.StartAddress == other.StartAddress &&
                this.PointerAddress == other.PointerAddress &&
                EqualityComparer<int?>.Default.Equals(this.Key, other.Key);
        }

        /// <summary>
        /// The Equals.
        /// </summary>
        /// <param name="obj">The obj<see cref="object"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            return obj is ControlVectorActivationInfo info && this.Equals(info);
        }

        /// <summary>
        /// The GetHashCode.
        /// </summary>
        /// <returns>The <see cref="int"/>.</returns>
        public override int GetHashCode()
        {
            // Key is left out of the hash; equal values still hash equally since Equals compares
            // Key in addition. Example: Value 1, StartAddress 2, PointerAddress 3 gives
            // ((1*397)^2)*397^3 = 399^... computed with wraparound allowed by unchecked.
            unchecked
            {
                int hashCode = this.Value;
                hashCode = (hashCode * 397) ^ this.StartAddress;
                hashCode = (hashCode * 397) ^ this.PointerAddress;
                return hashCode;
            }
        }

        /// <summary>
        /// The op_Equality.
        /// </summary>
        /// <param name="left">The left<see cref="ControlVectorActivationInfo"/>.</param>
        /// <param name="right">The right<see cref="ControlVectorActivationInfo"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public static bool operator ==(ControlVectorActivationInfo left, ControlVectorActivationInfo right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// The op_Inequality.
        /// </summary>
        /// <param name="left">The left<see cref="ControlVectorActivationInfo"/>.</param>
        /// <param name="right">The right<see cref="ControlVectorActivationInfo"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public static bool operator !=(ControlVectorActivationInfo left, ControlVectorActivationInfo right)
        {
            return !left.Equals(right);
        }
    }
}
