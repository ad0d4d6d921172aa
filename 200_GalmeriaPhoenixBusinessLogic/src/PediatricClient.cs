/*
 * Data contract for a pediatric client's age group: an index, lower and upper bounds in months,
 * and a flag for a move into another group.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    public class PediatricClient
    {
        [DataMember(Order = 10)]
        public int PediatricAgeGroupIndex { get; set; }

        [DataMember(Order = 20)]
        public int LowerAgeBoundaryInMonths { get; set; }

        [DataMember(Order = 30)]
        public int UpperAgeBoundaryInMonths { get; set; }

        [DataMember(Order = 40)]
        public bool TransitionedToDifferentAgeGroup { get; set; }
    }
}
