/*
 * Groups fitting-level values with the earpieces under them in a tree node. Equals needs equal
 * lengths for both arrays and requires every value and every earpiece to be found in the other's
 * arrays, so order is ignored. Earpieces are matched through EarpieceNode.Equals. The hash uses
 * only the two lengths, which equal nodes share.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager
{
    [DataContract]
    public class FittingLevelNode
    {
        [DataMember]
        public string[] Values { get; set; }

        [DataMember]
        public EarpieceNode[] Earpieces { get; set; }
                
        public FittingLevelNode()
        {
            Values = Array.Empty<string>();
            Earpieces = Array.Empty<EarpieceNode>();
        }

        public override bool Equals(object obj)
        {
            if (!(obj is FittingLevelNode other))
            {
                return false;
            }

            return other != null
                && Values.Length == other.Values.Length
                && Earpieces.Length == other.Earpieces.Length
                && Values.All(p => other.Values.Contains(p))
                && Earpieces.All(p => other.Earpieces.Contains(p));
        }

        public override int GetHashCode()
        {
            return Values.Length * 397 ^ Earpieces.Length;
        }
    }
}
