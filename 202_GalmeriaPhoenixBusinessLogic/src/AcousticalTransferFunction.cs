/*
 * Represents a curve that maps one named acoustical signal to another, adding a transfer function
 * name, input and output signal names and a linearity flag to the base curve values. Copying goes
 * through the virtual CopyCore, so a copy made through the base type keeps this type and its four
 * fields. Equality and hashing cover these four fields on top of the base comparison. The + and -
 * operators let the base curve operators do the value arithmetic, then set the naming fields and
 * the linearity flag on the result.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    public class AcousticalTransferFunction : AcousticalCurve
    {
        [DataMember(Order = 10)] public AcousticalTransferFunctionName Name { get; set; }

        [DataMember(Order = 20)] public AcousticalSignalName InputName { get; set; }

        [DataMember(Order = 30)] public AcousticalSignalName OutputName { get; set; }

        [DataMember(Order = 40)] public bool IsLinear { get; set; }

        public AcousticalTransferFunction()
        {
        }

        public AcousticalTransferFunction(AcousticalTransferFunction source) : base(source)
        {
            Name = source.Name;
            InputName = source.InputName;
            OutputName = source.OutputName;
            IsLinear = source.IsLinear;
        }

        public AcousticalTransferFunction Copy()
        {
            return CopyCore() as AcousticalTransferFunction;
        }

        protected override AcousticalCurve CopyCore()
        {
            return new AcousticalTransferFunction(this);
        }

        public override bool Equals(object obj)
        {
            bool result = base.Equals(obj);
            // Null and other types give a null reference here and compare unequal.
            AcousticalTransferFunction other = obj as AcousticalTransferFunction;

            // Equality needs the base comparison to pass and all four of this type's fields to
            // match.
            return result && other != null && Name == other.Name && 
                   InputName == other.InputName && 
                   OutputName == other.OutputName && 
                   IsLinear == other.IsLinear;
        }

        public override int GetHashCode()
        {
            // Hash built from the compared fields, so equal objects hash alike.
            unchecked
            {
                // The usual 17/31 multiply-add mix, inside unchecked, so overflow wraps instead of
                // throwing.
                int hash = 17;
                hash = hash * 31 + Name.GetHashCode();
                hash = hash * 31 + InputName.GetHashCode();
                hash = hash * 31 + OutputName.GetHashCode();
                hash = hash * 31 + IsLinear.GetHashCode();
                return hash;
            }
        }

        // Ensure the mandatory values are correctly set in the tf result
        /// <summary>
        /// Add 2 transfer functions results in a transfer function
        /// </summary>
        public static AcousticalTransferFunction operator +(AcousticalTransferFunction left, AcousticalTransferFunction right)
        {
            AcousticalTransferFunction result = (left + (AcousticalCurve)right) as AcousticalTransferFunction;
            result.Name = AcousticalTransferFunctionName.Undefined;
            // Adding chains the two functions: left A→B plus right B→C gives a result from A to C,
            // and the name is not carried over.
            result.InputName = left.InputName;
            result.OutputName = right.OutputName;
            // The sum is linear only when both operands are.
            result.IsLinear = left.IsLinear && right.IsLinear;

            return result;
        }

        public static AcousticalTransferFunction operator -(AcousticalTransferFunction left, AcousticalTransferFunction right)
        {
            AcousticalTransferFunction result = (left - (AcousticalCurve)right) as AcousticalTransferFunction;
            result.Name = AcousticalTransferFunctionName.Undefined;
            // A difference of two transfer functions has no defined signal path, so both signal
            // names are cleared to Undefined.
            result.InputName = AcousticalSignalName.Undefined;
            result.OutputName = AcousticalSignalName.Undefined;
            result.IsLinear = left.IsLinear && right.IsLinear;

            return result;
        }
    }
}
