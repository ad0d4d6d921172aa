/*
 * Holds a data-contract-serializable curve of per-frequency values and optional phases, tagged
 * with a unit and a simulation environment, and combines two curves with + and -. Both operators
 * first run SanityAndFrequencyCheck. They then clone the left operand through the virtual
 * Copy/CopyCore pair, add or subtract the values point by point, and pick the result unit from a
 * fixed set of rules over the dB units. Equality compares runtime type, unit, environment and the
 * spectrum.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <see cref="AcousticalSignal"/>
    /// <see cref="AcousticalTransferFunction"/>
    [DataContract]
    [KnownType(typeof(AcousticalSignal))]
    [KnownType(typeof(AcousticalTransferFunction))]
    public class AcousticalCurve
    {
        /// <summary>
        /// The Order values fix the serialized sequence: environment, then unit, then values.
        /// </summary>
        [DataMember(Order = 10)]
        public SimulationEnvironmentType EnvironmentType { get; set; }

        [DataMember(Order = 20)]
        public AcousticalUnit Unit { get; set; }

        /// <summary>
        /// Frequencies, Values and Phases are parallel arrays. The operators require Frequencies
        /// and Values of equal length and treat a null or empty Phases as absent.
        /// </summary>
        [DataMember(Order = 30)]
        public PhaseSpectrum Values { get; set; }

        /// <summary>
        /// Leaves Values null until it is assigned, and the operators reject such a curve in
        /// SanityAndFrequencyCheck.
        /// </summary>
        public AcousticalCurve()
        {
        }

        /// <summary>
        /// Values goes through source.Values.Copy() instead of taking the same reference, so
        /// source.Values must be non-null or this throws.
        /// </summary>
        public AcousticalCurve(AcousticalCurve source)
        {
            this.Values = source.Values.Copy();
            this.Unit = source.Unit;
            this.EnvironmentType = source.EnvironmentType;
        }

        /// <summary>
        /// Delegates to CopyCore so a derived type can override it and return its own type; the
        /// operators clone left through here.
        /// </summary>
        public virtual AcousticalCurve Copy() { 
            return CopyCore();
        }
        
        protected virtual AcousticalCurve CopyCore()
        {
            return new AcousticalCurve(this);
        }

        /// <summary>
        /// Equal only for the exact same runtime type, so a base curve never equals a derived one
        /// holding the same data. The cast to Spectrum selects the Spectrum-typed Equals overload
        /// for the spectra.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            AcousticalCurve other = (AcousticalCurve)obj;

            return this.Unit == other.Unit && this.EnvironmentType == other.EnvironmentType && this.Values.Equals((Spectrum)other.Values);
        }

        /// <summary>
        /// Uses the identity hash of the instance, so the result does not depend on Unit,
        /// EnvironmentType or Values.
        /// </summary>
        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        /// <summary>
        /// A null left equals only a null right; otherwise Equals returns false for a null right.
        /// </summary>
        public static bool operator ==(AcousticalCurve? left, AcousticalCurve? right)
        {
            if (left is null)
            {
                return right is null;
            }

            return left.Equals(right);
        }

        public static bool operator !=(AcousticalCurve? left, AcousticalCurve? right)
        {
            return !(left == right);
        }

        public static AcousticalCurve operator +(AcousticalCurve left, AcousticalCurve right)
        {
            // Rejects null arrays, mismatched lengths and differing frequency grids before any
            // value is read.
            SanityAndFrequencyCheck("AcousticalCurve.operator+", left, right);

            // Can't add SPLs because of the ref offsets (load and free field normalizing).
            if ((left.Unit == right.Unit && left.Unit != AcousticalUnit.DBGain) ||
               ((left.Unit == AcousticalUnit.DBSPL || left.Unit == AcousticalUnit.DBuN) && right.Unit != AcousticalUnit.DBGain) ||
               ((right.Unit == AcousticalUnit.DBSPL || right.Unit == AcousticalUnit.DBuN) && left.Unit != AcousticalUnit.DBGain))
            {
                // Among the named units, the allowed pairs are DBGain + DBGain and DBSPL or DBuN
                // with DBGain on either side. DBSPL + DBSPL, DBuN + DBuN and DBSPL + DBuN all
                // throw.
                throw new ArgumentException($"AcousticalCurve.operator+ incompatible units: {left.Unit} + {right.Unit} not possible");
            }

            // Cloning left keeps its runtime type and environment in the result, and the values
            // are then overwritten in the clone.
            AcousticalCurve result = left.Copy();
            result.EnvironmentType = left.EnvironmentType;
            result.Values = left.Values.Copy();

            // Phases are summed only when both sides carry them. If either side's phases are null
            // or empty, the result gets an empty phase array.
            bool howaboutphases = result.Values.Phases != null && result.Values.Phases.Length != 0 &&
                                   right.Values.Phases != null && right.Values.Phases.Length != 0;
            if (!howaboutphases)
            {
                result.Values.Phases = Array.Empty<double>();
            }
            // Using left's length is valid for right too: the check proved both frequency arrays
            // equal, and each Values array matches its own frequencies.
            for (int i = 0; i < left.Values.Values.Length; i++)
            {
                result.Values.Values[i] += right.Values.Values[i];
                if (howaboutphases)
                {
                    result.Values.Phases![i] += right.Values.Phases![i];
                }
            }

            // An absolute level wins over gain, so DBSPL + DBGain gives DBSPL and DBGain + DBuN
            // gives DBuN, while two gains stay DBGain.
            if (left.Unit == AcousticalUnit.DBSPL || right.Unit == AcousticalUnit.DBSPL)
            {
                result.Unit = AcousticalUnit.DBSPL;
            }
            else if (left.Unit == AcousticalUnit.DBuN || right.Unit == AcousticalUnit.DBuN)
            {
                result.Unit = AcousticalUnit.DBuN;
            }
            else
            {
                result.Unit = AcousticalUnit.DBGain;
            }

            return result;
        }

        public static AcousticalCurve operator -(AcousticalCurve left, AcousticalCurve right)
        {
            SanityAndFrequencyCheck("AcousticalCurve.operator-", left, right);

            // Subtraction is allowed for matching units, or when left is DBSPL or DBuN whatever
            // right is, as in DBSPL - DBGain.
            if (left.Unit != right.Unit && left.Unit != AcousticalUnit.DBSPL && left.Unit != AcousticalUnit.DBuN)
            {
                throw new ArgumentException($"AcousticalCurve.operator- incompatible units: {left.Unit} - {right.Unit} not possible");
            }

            AcousticalCurve result = left.Copy();
            result.EnvironmentType = left.EnvironmentType;
            result.Values = left.Values.Copy();

            // Same rule as addition: phases are subtracted only when both sides have them.
            var howaboutphases = result.Values.Phases != null && result.Values.Phases.Length != 0 &&
                                 right.Values.Phases != null && right.Values.Phases.Length != 0;
            if (!howaboutphases)
            {
                result.Values.Phases = Array.Empty<double>();
            }
            for (int i = 0; i < left.Values.Values.Length; i++)
            {
                result.Values.Values[i] -= right.Values.Values[i];
                if (howaboutphases)
                {
                    result.Values.Phases![i] -= right.Values.Phases![i];
                }
            }

            // Like units give a relative gain (DBSPL - DBSPL = DBGain), and so does DBuN - DBSPL.
            // Otherwise left's unit survives, so DBSPL - DBGain = DBSPL and DBSPL - DBuN = DBSPL.
            if (left.Unit == right.Unit ||
                (left.Unit == AcousticalUnit.DBuN && right.Unit == AcousticalUnit.DBSPL))
            {
                result.Unit = AcousticalUnit.DBGain;
            }
            else
            {
                result.Unit = left.Unit;
            }

            return result;
        }

        /// <summary>
        /// Shared precondition for both operators; each failure throws an ArgumentException whose
        /// message starts with the operator name.
        /// </summary>
        private static void SanityAndFrequencyCheck(string operatorName, AcousticalCurve left, AcousticalCurve right)
        {
            if (left.Values == null || left.Values.Frequencies == null || left.Values.Values == null ||
                right.Values == null || right.Values.Frequencies == null || right.Values.Values == null ||
                left.Values.Frequencies.Length != left.Values.Values.Length ||
                right.Values.Frequencies.Length != right.Values.Values.Length)
            {
                throw new ArgumentException(operatorName + " invalid object");
            }

            // empty phase array is allowed
            if (left.Values.Phases != null && left.Values.Phases.Length != 0 &&
                right.Values.Phases != null && right.Values.Phases.Length != 0)
            {
                // phases array must match the log-spaced frequencies
                if (left.Values.Phases.Length != right.Values.Phases.Length ||
                    left.Values.Phases.Length != left.Values.Frequencies.Length)
                {
                    // Reached only when both sides have phases, whose lengths must match each
                    // other and the frequency count. A phase array on one side only passes here
                    // and is dropped by the operator.
                    throw new ArgumentException(operatorName + " invalid phase object");
                }
            }

            // Frequencies are compared element by element through a DoubleComparer built with 1
            // instead of exact equality, and SequenceEqual also fails on differing lengths.
            var comparer = new DoubleComparer(1);
            if (!left.Values.Frequencies.SequenceEqual(right.Values.Frequencies, comparer))
            {
                throw new ArgumentException(operatorName + " incompatible frequencies");
            }
        }
    }
}
