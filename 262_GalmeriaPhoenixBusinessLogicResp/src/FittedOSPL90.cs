/*
 * Serializable pairing of a fitted OSPL90 value with a validity flag. Two instances are equal when
 * IsValid agrees and Value matches under a DoubleComparer built with 3.
 */
using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.ResponseManager
{
    [DataContract]
    public class FittedOSPL90 : IEquatable<FittedOSPL90>
    {
        [DataMember]
        public double Value { get; set; }
        [DataMember]
        public bool IsValid { get; set; }

        FittedOSPL90 Copy()
        {
            return new FittedOSPL90
            {
                IsValid = this.IsValid,
                Value = Value,
            };
        }

        #region Equality component

        public bool Equals(FittedOSPL90 other)
        {
            if (other == null)
                return false;
            // A null other gives false. IsValid must match exactly, while Value is compared
            // through the comparer rather than with ==.
            return new DoubleComparer(3).Equals(Value, other.Value) && (IsValid == other.IsValid);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FittedOSPL90);
        }

        public override int GetHashCode()
        {
            // Hashes only IsValid, the one field Equals compares exactly, so any two instances
            // that Equals accepts share a hash.
            return IsValid.GetHashCode();
        }

        #endregion
    }
}
