/*
 * Holds one hearing-device fitting target as frequency, MPO, gain and kneepoint arrays that can be
 * serialized as a data contract. Equals compares two targets by value through the shared
 * DoubleComparer: first the two vectors, then the two jagged matrices row by row. ToString writes
 * each non-null array as comma-separated, invariant-culture text for reading.
 */
using System.Linq;
using System.Globalization;
using System.Text;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.RationaleEngine
{
    /// <summary>
    /// A target for fitting of a hearing device
    /// </summary>
    [DataContract]
    [KnownType(typeof(double[]))]
    [KnownType(typeof(double[][]))]
    public class Target
    {
        /// <summary>
        /// Every vector and matrix comparison below uses this single instance, built with five
        /// fractional digits.
        /// </summary>
        protected static DoubleComparer DoubleComparer { get; } = new DoubleComparer(fractionalDigits: 5);

        /// <summary>
        /// The gain per frequency per break point.
        /// May be null for certain targets.
        /// </summary>
        [DataMember]
        public double[][] Gain { get; set; }

        /// <summary>
        /// The level for each break point per frequency.
        /// May be null for certain targets.
        /// </summary>
        [DataMember]
        public double[][] KneePointLevels { get; set; }

        /// <summary>
        /// A list of frequency per target entry.
        /// </summary>
        [DataMember]
        public double[] Frequencies { get; set; }

        /// <summary>
        /// The max power output (mpo) per frequency.
        /// </summary>
        [DataMember]
        public double[] Mpo { get; set; }

        public override bool Equals(object obj)
        {
            Target objTarget = (Target)obj;

            // A null argument casts to null and is reported here as unequal.
            if (objTarget == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Vectors are checked first, so a frequency or MPO mismatch skips the matrix
            // comparisons.
            if (!CompareVector(Frequencies, objTarget.Frequencies))
            {
                return false;
            }

            if (!CompareVector(Mpo, objTarget.Mpo))
            {
                return false;
            }

            return CompareMatrices(Gain, objTarget.Gain) && CompareMatrices(KneePointLevels, objTarget.KneePointLevels);
        }

        /// <summary>
        /// Two null matrices are equal, and one null matrix is unequal. Otherwise the row counts
        /// must match and each row pair must match element by element, so rows of different lengths
        /// are unequal. For example, [[1,2],[3]] and [[1,2],[3,4]] differ in the second row.
        /// </summary>
        protected static bool CompareMatrices(double[][] matrix1, double[][] matrix2)
        {
            if ((matrix1 == null && matrix2 != null)
                || (matrix2 == null && matrix1 != null))
            {
                return false;
            }

            if (matrix1 == null)
            {
                return true;
            }

            // The row loop walks only matrix1's rows, so without this check extra rows in matrix2
            // would go unnoticed.
            if (matrix1.Length != matrix2.Length)
            {
                return false;
            }

            return Enumerable.Range(0, matrix1.Length).All(row => matrix1[row].SequenceEqual(matrix2[row], DoubleComparer));
        }

        /// <summary>
        /// Follows the same null rules as CompareMatrices and then compares the two sequences in
        /// order.
        /// </summary>
        protected static bool CompareVector(System.Collections.Generic.IEnumerable<double> vector1, System.Collections.Generic.IEnumerable<double> vector2)
        {
            if ((vector1 == null && vector2 != null)
                || (vector2 == null && vector1 != null))
            {
                return false;
            }

            if (vector1 == null)
            {
                return true;
            }

            return vector1.SequenceEqual(vector2, DoubleComparer);
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        /// <summary>
        /// Sections come in a fixed order: frequencies, kneepoint levels, gain, then MPO. A null
        /// array leaves out its whole section, and a matrix gets one line per row.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            if (this.Frequencies != null)
            {
                sb.AppendLine(string.Empty);
                sb.AppendLine("FREQUENCIES ");
                sb.AppendLine(ConvertDblArr(this.Frequencies));
                sb.AppendLine(string.Empty);
            }

            if (this.KneePointLevels != null)
            {
                sb.AppendLine("KNEEPOINTLEVELS MATRIX");
                foreach (var arr in this.KneePointLevels)
                {
                    sb.AppendLine(ConvertDblArr(arr));
                }
                sb.AppendLine(string.Empty);
            }

            if (this.Gain != null)
            {
                sb.AppendLine("GAIN");
                foreach (var arr in this.Gain)
                {
                    sb.AppendLine(ConvertDblArr(arr));
                }
                sb.AppendLine(string.Empty);
            }

            if (this.Mpo != null)
            {
                sb.AppendLine("MPO");
                sb.AppendLine(ConvertDblArr(this.Mpo));
            }

            return sb.ToString();
        }

        private static string ConvertDblArr(System.Collections.Generic.IEnumerable<double> dblArr)
        {
            // Each value is written in invariant culture with a trailing comma and padded to 20
            // characters. For example, 1.5 becomes "1.5," followed by 16 spaces. Longer values are
            // not cut.
            return string.Join("", dblArr.Select(p => (p.ToString(CultureInfo.InvariantCulture) + ",").PadRight(20)).ToArray());
        }
    }
}
