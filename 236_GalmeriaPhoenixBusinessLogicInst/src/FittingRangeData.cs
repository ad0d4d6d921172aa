/*
 * Sits at the top of the fitting-range tree, holding the fitting-level nodes for one range type,
 * AC by default. Type has no DataMember attribute, so data contract serialization does not carry
 * it. Equals needs the same type, the same level count and every level found in the other's array.
 * The hash is only the level count.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager
{
    [DataContract]
    public class FittingRangeData
    {
        [DataMember]
        public FittingLevelNode[] FittingLevels { get; set; }

        public FittingRangeType Type { get; set; }

        public FittingRangeData()
        {
            FittingLevels = Array.Empty<FittingLevelNode>();
            Type = FittingRangeType.AC;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is FittingRangeData other))
            {
                return false;
            }

            return other != null
                && Type == other.Type
                && FittingLevels.Length == other.FittingLevels.Length
                 && FittingLevels.All(p => other.FittingLevels.Contains(p));
        }

        public override int GetHashCode()
        {
            return FittingLevels.Length;
        }
    }
}
