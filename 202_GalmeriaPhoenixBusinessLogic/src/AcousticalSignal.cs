using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Serializable signal curve; adds a signal name on top of the curve data held by
    /// AcousticalCurve.
    /// </summary>
    [DataContract]
    public class AcousticalSignal : AcousticalCurve
    {
        [DataMember(Order = 10)] public AcousticalSignalName Name { get; set; }

        public AcousticalSignal()
        {
        }

        public AcousticalSignal(AcousticalSignal source) : base(source)
        {
            Name = source.Name;
        }

        public AcousticalSignal Copy()
        {
            return CopyCore() as AcousticalSignal;
        }

        /// <summary>
        /// Copy relies on this override so the clone keeps its runtime type; subclasses that skip
        /// it come back as a plain AcousticalSignal.
        /// </summary>
        protected override AcousticalCurve CopyCore()
        {
            return new AcousticalSignal(this);
        }

        public override bool Equals(object obj)
        {
            // Objects that are not AcousticalSignal instances never compare equal.
            bool result = base.Equals(obj);
            AcousticalSignal other = obj as AcousticalSignal;

            return result && other != null && Name == other.Name;
        }

        public override int GetHashCode()
        {
            // Hash built from the compared name, so equal objects hash alike.
            return Name.GetHashCode();
        }

        /// <summary>
        /// Add a transfer function to an acoustical signals.
        /// </summary>
        public static AcousticalSignal operator +(AcousticalSignal left, AcousticalTransferFunction right)
        {
            AcousticalSignal result = (left + (AcousticalCurve)right) as AcousticalSignal;
            // The sum is only named when the transfer function's input matches this signal, e.g.
            // input signal A through tf A->B gives B; any mismatch yields Undefined.
            result.Name = left.Name == right.InputName ? right.OutputName : AcousticalSignalName.Undefined;

            return result;
        }

        /// <summary>
        /// Add an acoustical signals to a transfer function.
        /// </summary>
        public static AcousticalSignal operator +(AcousticalTransferFunction left, AcousticalSignal right)
        {
            // Same as the other operand order: the result is taken from the signal side so it
            // stays an AcousticalSignal.
            AcousticalSignal result = (right + (AcousticalCurve)left) as AcousticalSignal;
            result.Name = right.Name == left.InputName ? left.OutputName : AcousticalSignalName.Undefined;

            return result;
        }

        /// <summary>
        /// Subtract 2 acoustical signals results to a transfer function
        /// </summary>
        public static AcousticalTransferFunction operator -(AcousticalSignal left, AcousticalSignal right)
        {
            if (left == null || right == null)
            {
                throw new ArgumentException("One of the given AcousticalSignal is invalid");
            }

            // Only DBSPL or DBuN minus DBSPL is accepted; the result keeps the left unit.
            if (left.Unit != AcousticalUnit.DBSPL && left.Unit != AcousticalUnit.DBuN ||
                right.Unit != AcousticalUnit.DBSPL)
            {
                throw new ArgumentException($"Subtraction operation is not supported for {left.Unit} - {right.Unit}");
            }

            // Values are copied first so the subtraction cannot alter the left signal's array.
            AcousticalTransferFunction result = 
                (new AcousticalTransferFunction
                    { Unit = left.Unit, Values = left.Values.Copy() } 
                    - (AcousticalCurve)right) as AcousticalTransferFunction;
            result.Name = AcousticalTransferFunctionName.Undefined;
            // The difference is read as a transfer function from right to left, so right becomes
            // input and left output.
            result.InputName = right.Name;
            result.OutputName = left.Name;

            return result;
        }

        public static AcousticalSignal operator -(AcousticalSignal left, AcousticalTransferFunction right)
        {
            AcousticalSignal result = (left - (AcousticalCurve)right) as AcousticalSignal;
            // Result of subtraction is an acoustical signal if output of tf and signal name are the same
            result.Name = left.Name == right.OutputName ? right.InputName : AcousticalSignalName.Undefined;

            return result;
        }
    }
}
