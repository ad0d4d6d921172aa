/*
 * Describes the setting a simulation runs in as a data contract with value equality: instrument
 * key, side, verification and vent flags, fitting rationale name and environment type. Equals
 * checks the key through two HipcConfigurationExtensions helpers and compares the other members
 * directly. GetHashCode folds the matching key hashes and the members together, and Copy builds a
 * new instance with a copied key.
 */
using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    public class SimulationEnvironment : IEquatable<SimulationEnvironment>
    {
        [DataMember(Order = 10)]
        public HipcConfiguration InstrumentKey { get; set; }

        /// <summary>
        /// Nullable: a null side hashes as 0 and equals only another null side.
        /// </summary>
        [DataMember(Order = 20)]
        public StrictSide? Side { get; set; }

        [DataMember(Order = 30)]
        public bool AcousticsVerified { get; set; }

        [DataMember(Order = 40)]
        public string FittingRationaleName { get; set; }

        [DataMember(Order = 50)]
        public bool TemporaryClosedVent { get; set; }

        [DataMember(Order = 60)]
        public SimulationEnvironmentType EnvironmentType { get; set; }

        /// <summary>
        /// The key counts as equal only if it passes both HipcKeyCompatibleEquals under
        /// ReleasePackageCheckPolicy.Equal and AcousticsEquals. The name uses the ordinal,
        /// case-sensitive static string.Equals, under which two nulls are equal.
        /// </summary>
        public bool Equals(SimulationEnvironment other)
        {
            return HipcConfigurationExtensions.HipcKeyCompatibleEquals(this.InstrumentKey, other.InstrumentKey, ReleasePackageCheckPolicy.Equal) &&
                   this.Side == other.Side &&
                   this.AcousticsVerified == other.AcousticsVerified &&
                   HipcConfigurationExtensions.AcousticsEquals(this.InstrumentKey, other.InstrumentKey) &&
                   string.Equals(this.FittingRationaleName, other.FittingRationaleName) &&
                   this.TemporaryClosedVent == other.TemporaryClosedVent &&
                   this.EnvironmentType == other.EnvironmentType;
        }

        public override bool Equals(object? obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((SimulationEnvironment)obj);
        }

        /// <summary>
        /// Mixes the members that Equals checks by multiplying by 397 and XOR-ing, taking the key's
        /// part from its own hash helpers; a null name contributes 0.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = InstrumentKey.HipcKeyHashCode();
            hashCode = (hashCode * 397) ^ (Side.HasValue ? (int)Side.Value : 0);
            hashCode = (hashCode * 397) ^ InstrumentKey.AcousticsHashCode();
            hashCode = (hashCode * 397) ^ AcousticsVerified.GetHashCode();
            hashCode = (hashCode * 397) ^ (FittingRationaleName?.GetHashCode() ?? 0);
            hashCode = (hashCode * 397) ^ TemporaryClosedVent.GetHashCode();
            hashCode = (hashCode * 397) ^ (int)EnvironmentType;
            return hashCode;
        }

        /// <summary>
        /// object.Equals returns true for the same reference or for two nulls and false when only
        /// one side is null; otherwise it calls the overridden Equals.
        /// </summary>
        public static bool operator ==(SimulationEnvironment left, SimulationEnvironment right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(SimulationEnvironment left, SimulationEnvironment right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// InstrumentKey goes through its own Copy and the other members are assigned directly.
        /// </summary>
        public SimulationEnvironment Copy()
        {
            return new SimulationEnvironment()
            {
                InstrumentKey = this.InstrumentKey.Copy(),
                AcousticsVerified = this.AcousticsVerified,
                EnvironmentType = this.EnvironmentType,
                FittingRationaleName = this.FittingRationaleName,
                Side = this.Side,
                TemporaryClosedVent = this.TemporaryClosedVent
            };
        }
    }
}
