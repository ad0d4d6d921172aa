/*
 * Describes one matrix trimmer: a path, a read-only flag, the current matrix with upper and lower
 * limit matrices, its grid and a minimum delta. Copy and the protected CopyTo build a deep copy
 * row by row. Equality compares every field, the matrices row by row and the grid through its own
 * equality. The class also implements IEqualityComparer for itself, so an instance can be passed
 * to collections or LINQ as a comparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerManager
{
    [DataContract]
    [SessionDataContract]
    [KnownType(typeof(double[][]))]
    public class MatrixTrimmer : IEquatable<MatrixTrimmer>, IEqualityComparer<MatrixTrimmer>
    {
        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public bool IsReadOnly { get; set; }

        [DataMember]
        public double[][] Value { get; set; }

        [DataMember]
        public double[][] MaxLimit { get; set; }

        [DataMember]
        public double[][] MinLimit { get; set; }

        [DataMember]
        public FrequencyLevelGrid Grid { get; set; }

        [DataMember]
        public double MinDelta { get; set; }

        /// <summary>
        /// Virtual so a derived type can create its own instance and fill the shared fields through
        /// CopyTo.
        /// </summary>
        public virtual MatrixTrimmer Copy()
        {
            var result = new MatrixTrimmer();
            CopyTo(result);
            return result;
        }

        /// <summary>
        /// A null target is ignored. Each matrix is rebuilt from cloned rows, so the target shares
        /// no row array with this instance, and a null row stays null.
        /// </summary>
        protected void CopyTo(MatrixTrimmer value)
        {
            if(value == null)
            {
                return;
            }

            value.Path = Path;
            value.IsReadOnly = IsReadOnly;
            value.Value = Value?.Select(row => (double[])row?.Clone()).ToArray();
            value.MaxLimit = MaxLimit?.Select(row => (double[])row?.Clone()).ToArray();
            value.MinLimit = MinLimit?.Select(row => (double[])row?.Clone()).ToArray();
            value.Grid = Grid?.Copy();
            value.MinDelta = MinDelta;
        }

        public virtual bool Equals(MatrixTrimmer other)
        {
            if(other == null)
            {
                return false;
            }

            // The three matrices use the private jagged-array overload. Grid has no matching
            // overload, so object.Equals handles nulls and then calls the grid's own equality.
            return string.Equals(Path, other.Path) && IsReadOnly.Equals(other.IsReadOnly) && Equals(Value, other.Value) && Equals(MaxLimit, other.MaxLimit) && Equals(MinLimit, other.MinLimit) && Equals(Grid, other.Grid) && MinDelta.Equals(other.MinDelta);
        }

        public override bool Equals(object obj)
        {
            if(obj is null)
            {
                return false;
            }

            if(ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact type check means a derived instance never equals a plain MatrixTrimmer,
            // even when every field matches.
            if(obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((MatrixTrimmer)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = Path != null ? Path.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ IsReadOnly.GetHashCode();
                // Matrices add only their row counts, with a different fixed negative number when
                // a matrix is null. So [[1,2],[3,4]] and [[9],[8]] both add 2, and equal trimmers
                // still hash alike.
                hashCode = (hashCode * 397) ^ (Value != null ? Value.Length : -1);
                hashCode = (hashCode * 397) ^ (MaxLimit != null ? MaxLimit.Length : -7);
                hashCode = (hashCode * 397) ^ (MinLimit != null ? MinLimit.Length : -13);
                hashCode = (hashCode * 397) ^ (Grid != null ? Grid.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ MinDelta.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(MatrixTrimmer left, MatrixTrimmer right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(MatrixTrimmer left, MatrixTrimmer right)
        {
            return !object.Equals(left, right);
        }

        private static bool Equals(double[][] left, double[][] right)
        {
            if(left == null && right == null)
            {
                return true;
            }
            if(left == null || right == null)
            {
                return false;
            }
            // For a jagged array, GetLength(0) is its row count. Once the counts agree, rows are
            // compared pairwise with SequenceEqual, so rows of different lengths compare unequal.
            if(left.GetLength(0) != right.GetLength(0))
            {
                return false;
            }
            return Enumerable.Range(0, left.GetLength(0)).All(dim => right[dim].SequenceEqual(left[dim]));
        }

        /// <summary>
        /// Goes through object.Equals, so two nulls are equal and one null is not; otherwise the
        /// Equals(object) override decides.
        /// </summary>
        public bool Equals(MatrixTrimmer x, MatrixTrimmer y)
        {
            return object.Equals(x, y);
        }

        public int GetHashCode(MatrixTrimmer obj)
        {
            // Null maps to 0, so the comparer accepts null entries.
            if(obj is null)
            {
                return 0;
            }

            return obj.GetHashCode();
        }
    }
}
