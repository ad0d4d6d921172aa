/*
 * Holds one measurement for a side and level, with optional unaided and aided readings, and is
 * serialized as a data contract. Equality and hashing use only Side and LevelValue, so instances
 * that differ in Level text or readings still match. Copy builds a separate instance with the same
 * values.
 */
namespace Galmeria.Phoenix.BusinessLogic
{
    using System;
    using System.Runtime.Serialization;
    using DataDictionary;

    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", Service = "Godzilla", DataSensitivity = Sensitivity.Public)]
    public class SiiMeasurement : IEquatable<SiiMeasurement>
    {
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public StrictSide Side { get; set; }

        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public string Level { get; set; }

        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public int LevelValue { get; set; }

        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public double? Unaided { get; set; }

        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public double? InitialAided { get; set; }

        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public double? ValidationAided { get; set; }

        /// <summary>
        /// Sets every property on a new instance, so later changes to the copy leave the original
        /// untouched.
        /// </summary>
        public SiiMeasurement Copy()
        {
            return new SiiMeasurement
            {
                Side = this.Side,
                Level = this.Level,
                LevelValue = this.LevelValue,
                Unaided = this.Unaided,
                InitialAided = this.InitialAided,
                ValidationAided = this.ValidationAided
            };
        }

        public bool Equals(SiiMeasurement other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Level and the three readings are ignored, so two entries with equal Side and
            // LevelValue 3 are equal even if one has Unaided 10 and the other 20.
            return
                this.Side == other.Side &&
                this.LevelValue == other.LevelValue;
        }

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
            // Requiring the exact same runtime type keeps a subclass instance from equalling a
            // base instance, so equality stays symmetric.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }
            return this.Equals((SiiMeasurement)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Hashes the same two fields Equals compares, so equal objects get equal hashes.
                // For example, Side 2 and LevelValue 5 give 794 ^ 5 = 799.
                return ((int)this.Side * 397) ^ this.LevelValue;
            }
        }
    }
}
