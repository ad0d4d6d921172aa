/*
 * Serves as a value key for data collected during auto-fit, built from input level, side, spectrum
 * type, procedure and a numeric input level value. Data contract attributes make it serializable,
 * and value equality with a matching hash lets it be used as a dictionary or set key. Copy returns
 * a separate instance that compares equal to the source.
 */
namespace Galmeria.Phoenix.BusinessLogic
{
    using System;
    using System.Runtime.Serialization;

    using DataDictionary;

    using Galmeria.Phoenix;

    /// <summary>
    /// Unique key of a data collected when performing auto-fit
    /// </summary>
    [DataContract]
    [SessionDataContract]
    [DataDictionary(
        DataSensitivity = Sensitivity.None,
        Service = "Godzilla",
        Type = "Data")]
    public class AutoFitSpectrumId : IEquatable<AutoFitSpectrumId>
    {
        /// <summary>
        /// The DataMember orders run 10 to 50 in steps of ten and fix the serialized member order,
        /// so a new member needs its own order value.
        /// </summary>
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2")]
        public AutoFitInputLevel InputLevel { get; set; }
        
        [DataMember(Order = 20)]
        [DataDictionary(ValidFrom = "20.2")]
        public Galmeria.Phoenix.StrictSide Side { get; set; }

        [DataMember(Order = 30)]
        [DataDictionary(ValidFrom = "20.2")]
        public AutoFitSpectrumType SpectrumType { get; set; }

        [DataMember(Order = 40)]
        [DataDictionary(ValidFrom = "20.2")]
        public AutoFitProcedure Procedure { get; set; }
        
        [DataMember(Order = 50)]
        [DataDictionary(ValidFrom = "20.2")]
        public int InputLevelValue { get; set; }

        /// <summary>
        /// The result is a new instance whose five properties hold this instance's values, so it
        /// compares equal under Equals.
        /// </summary>
        public AutoFitSpectrumId Copy()
        {
            return new AutoFitSpectrumId
            {
                InputLevel = this.InputLevel,
                Side = this.Side,
                SpectrumType = this.SpectrumType,
                Procedure = this.Procedure,
                InputLevelValue = this.InputLevelValue
            };
        }

        /// <inheritdoc />
        public bool Equals(AutoFitSpectrumId other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Two keys are equal only when all five properties match; a new property must be added
            // both here and in GetHashCode.
            return this.InputLevel == other.InputLevel 
                && this.Side== other.Side 
                && this.SpectrumType == other.SpectrumType
                && this.Procedure == other.Procedure
                && this.InputLevelValue == other.InputLevelValue;
        }

        /// <inheritdoc />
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

            // The exact type check keeps a derived-type instance from comparing equal to a base
            // instance.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((AutoFitSpectrumId)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Each step multiplies by 397 and XORs in the next property; for example, InputLevel 1
            // and Side 2 give 397 ^ 2 = 399. In an unchecked context, overflow wraps around.
            int hashCode = (int)InputLevel;
            hashCode = (hashCode * 397) ^ (int)Side;
            hashCode = (hashCode * 397) ^ (int)SpectrumType;
            hashCode = (hashCode * 397) ^ (int)Procedure;
            hashCode = (hashCode * 397) ^ InputLevelValue;
            return hashCode;
        }
    }
}
