/*
 * Holds one earpiece entry: a set of values and a fitting range, both empty by default and
 * serialized through the data contract. Equals needs the same number of values, every value found
 * in the other's array in any order, and equal fitting ranges.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager
{
    [DataContract]
    public class EarpieceNode
    {
        [DataMember]
        public string[] Values { get; set; }

        [DataMember]
        public FittingRange FittingRange { get; set; }
                
        public EarpieceNode()
        {
            Values = Array.Empty<string>();
            FittingRange = new FittingRange();
        }

        public override bool Equals(object obj)
        {
            if (!(obj is EarpieceNode other))
            {
                return false;
            }

            return other != null
                && Values.Length == other.Values.Length
                && Values.All(p => other.Values.Contains(p))
                && FittingRange.Equals(other.FittingRange);
        }

        public override int GetHashCode()
        {
            // Only the values count and the range hash go into the hash, and objects that are
            // equal share both.
            return Values.Length * 397 ^ FittingRange.GetHashCode();
        }
    }
}
