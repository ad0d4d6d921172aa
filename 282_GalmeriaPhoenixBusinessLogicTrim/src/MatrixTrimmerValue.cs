/*
 * Carries a matrix value for a path, together with its grid and an IsAbsolut flag. Copy duplicates
 * the grid and every matrix row, so the result can be changed on its own. Equality compares the
 * path, the grid, each matrix element in order, and the flag.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerManager
{
    [DataContract]
    [SessionDataContract]
    [KnownType(typeof(double[][]))]
    public sealed class MatrixTrimmerValue : IEquatable<MatrixTrimmerValue>
    {
        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public FrequencyLevelGrid Grid { get; set; }

        [DataMember]
        public double[][] Value { get; set; }

        /// <summary>
        /// The data contract ignores this flag, so it is not serialized and a deserialized instance
        /// has it false. Because Equals includes it, an instance with the flag true no longer
        /// equals its deserialized form.
        /// </summary>
        [IgnoreDataMember]
        public bool IsAbsolut { get; set; }

        public MatrixTrimmerValue Copy()
        {
            return new MatrixTrimmerValue
            {
                Path= Path,
                Grid = Grid?.Copy(),
                Value = Value?.Select(row => (double[])row?.Clone()).ToArray(),
                IsAbsolut = IsAbsolut,
            };
        }

        public bool Equals(MatrixTrimmerValue other)
        {
            if(other == null)
            {
                return false;
            }

            return string.Equals(Path, other.Path) && Equals(Grid, other.Grid) && Equals(Value, other.Value) && IsAbsolut.Equals(other.IsAbsolut);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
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

            return Equals((MatrixTrimmerValue)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = Path != null ? Path.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (Grid != null ? Grid.GetHashCode() : 0);
                // A null Value and an empty one both add 0. Only the row count is used, so
                // matrices of the same height collide, but equal instances always hash alike.
                hashCode = (hashCode * 397) ^ (Value != null ? Value.Length : 0);
                hashCode = (hashCode * 397) ^ IsAbsolut.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(MatrixTrimmerValue left, MatrixTrimmerValue right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(MatrixTrimmerValue left, MatrixTrimmerValue right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Row counts must agree before rows are compared pairwise at matching indexes. For
        /// example, [[1,2]] equals [[1,2]] but not [[1],[2]], which has two rows.
        /// </summary>
        public static bool Equals(double[][] left, double[][] right)
        {
            if(left == null && right == null)
            {
                return true;
            }
            if(left == null || right == null)
            {
                return false;
            }
            if(left.GetLength(0) != right.GetLength(0))
            {
                return false;
            }
            return Enumerable.Range(0, left.GetLength(0)).All(dim => right[dim].SequenceEqual(left[dim]));
        }
    }
}
