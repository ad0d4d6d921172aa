/*
 * Holds lower and upper limit curves as Point arrays, empty by default. Equals compares each limit
 * element by element in order, so the same points in another order are unequal. The hash mixes the
 * two lengths: with 2 and 3 points it is 2 * 397 ^ 3 = 794 ^ 3 = 793.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager
{
    [DataContract]
    public class FittingRange
    {
        [DataMember]
        public Point[] LowerLimit { get; set; }

        [DataMember]
        public Point[] UpperLimit { get; set; }

        public FittingRange()
        {
            LowerLimit = Array.Empty<Point>();
            UpperLimit = Array.Empty<Point>();
        }

        public override bool Equals(object obj)
        {
            if (!(obj is FittingRange other))
            {
                return false;
            }

            return other != null
                   && LowerLimit.SequenceEqual(other.LowerLimit)
                   && UpperLimit.SequenceEqual(other.UpperLimit);
        }

        public override int GetHashCode()
        {
            return LowerLimit.Length * 397 ^ UpperLimit.Length;
        }
    }
}
